/// <summary>
/// Four enums name the integer positions of fields in facility, character, component and buffer
/// records. In each one ID is 0 and every later member counts up by one.
/// </summary>
public enum FacilitiesDataEnum
{
    /// <summary>
    /// Values run in order, so TYPE is 1 and ATTACKNUM is 9.
    /// </summary>
    ID = 0,
	TYPE,
	LEVEL,
	UNLOCK_LEVEL,
	UPGRADE_COST,
	HP,
	RADIUS,
    ATTACKPOW,
	ATTACKINTERVAL,
	ATTACKNUM,	
};

public enum CharacterDataEnum
{
	ID = 0,
	CHARACTER_TYPE,
    LEVEL,
	UNLOCK_WAVE_LEVEL,
	HP,
	COST,
};

public enum ComponentDataEnum
{
	/// <summary>
	/// The last member, RADIUS_PERCENT, works out to 22.
	/// </summary>
	ID = 0,
	TYPE,
    LEVEL,
	EQUIP_COIN_COST,
	UP_COIN_COST,
	EQUIP_GEM_COST,
	UP_GEM_COST,
	UP_HP_PERCENT,
	UP_ATK_PERCENT,
	UP_ATK_VALUE,
	UP_POSSIBILITY,
	DIZZY_POSSIBILITY,
	DIZZY_TIME,
	DAMAGE_POSSIBILITY,
	DAMAGE_PERCENT,
	DAMAGE_TIME,
	DAMAGE_INTERVEL,
	IMMUNITY_POSSIBILITY,
	IMMUNITY_PERCENT,
	REVIVE_PERCENT,
    REVIVE_DIZZY_TIME,
	SPEED_PERCENT,
	RADIUS_PERCENT,
};

public enum BufferDataEnum
{
	ID = 0,
	NAME_ID,
	TYPE,
	PERFAB_ID,
	PARAM_1,
	PARAM_2,
	PARAM_3,
}
