/*
 * Loads tab-separated game data tables from text assets under Resources into static arrays and
 * offers static lookups over them. Awake reads each table that is still null with the thread
 * culture set to invariant, so decimal points parse the same on any device. It then restores the
 * culture, sets ReadTablesOver and keeps its GameObject alive across scene loads. Each reader
 * splits the text into lines, skips a fixed number of header lines, splits each row on tabs and
 * parses the columns by position into a new data object. Lookups scan linearly and return the
 * first row matching the given keys, or null (an empty string for text) when nothing matches or
 * the table was never read.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataTables : MonoBehaviour
{
	/// <summary>
	/// Resources.Load paths, relative to a Resources folder and given without a file extension. If
	/// a path does not resolve to a TextAsset, the reader's `if (FileTxt)` test fails and that
	/// table stays null.
	/// </summary>
	private string CharacterTablePath = "Txt/CharacterDatabase";
	private string WeaponSystemTablePath = "Txt/WeaponDatabase";
	private string TextTablePath = "Txt/TextDatabase";
	private string SkillTablePath = "Txt/SkillDatabase";
	private string SkillInfoTablePath = "Txt/Skill";
	private string ItemTablePath = "Txt/ItemDatabase";
	private string WaveTablePath = "Txt/WaveData";
	private string FacilitiesTablePath = "Txt/FacilitiesData";
	private string MissionWaveTablePath = "Txt/MissionWaveData";
	private string ComponentTablePath = "Txt/ComponentDatabase";
	private string UpgradableWeaponTablePath = "Txt/Weapon";
	private string UpgradableOutfitTablePath = "Txt/Outfit";
	private string UpgradeMaterialTablePath = "Txt/Material";
	
	
	/// <summary>
	/// The tables are static, so every DataTables instance shares them and they outlive scene
	/// changes. Null means the table has not been read, which is the test Awake makes before
	/// reading each one.
	/// </summary>
	private static CharacterData[] CharacterTable = null;
	private static WeaponSystemData[] WeaponSystemTable = null;
	private static DirectorData[] TextTable = null;
	private static SkillData[] SkillTable;
	private static SkillInfoData[] SkillInfoTable;
	private static BufferData[] BufferTable = null;
	private static ItemData[] ItemTable = null;
	private static WaveData[] WaveTable = null;	
	private static FacilitiesData[] FacilitiesTable = null;
	private static WaveData[] MissionWaveTable = null;
	private static ComponentData[] ComponentTable; 
	private static UpgradableWeaponData[] UpgradableWeaponTable; 
	private static UpgradableOutfitData[] UpgradableOutfitTable; 
	private static UpgradeMaterialData[] UpgradeMaterialTable; 
		
	/// <summary>
	/// Set to true at the end of Awake, after every read has been attempted, whether or not each
	/// read succeeded.
	/// </summary>
	public static bool ReadTablesOver = false;
	
	
	private static int IndexOffSet = 2;
	private static int IndexOffSetNew = 3;
	
	void Awake()
	{
		// Under the invariant culture float.Parse reads '.' as the decimal point. Under a culture
		// that uses ',' for decimals, a value such as 1.5 could fail or parse to a different
		// number. The previous culture is saved here and put back once all tables are read.
		System.Globalization.CultureInfo previousCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
		System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		// Each table is read only while it is still null, so a later Awake on another instance
		// leaves loaded tables untouched. A table whose reader threw before assigning the array is
		// tried again.
		if (CharacterTable == null)
		{
			ReadCharacterTable();
		}
		
		if (WeaponSystemTable == null)
		{
			ReadEquipmentTable();
		}

		if(ItemTable == null)
		{
			ReadItemTable();
		}
		
		if(WaveTable == null)
		{
			ReadWaveTable();
		}
		
		if(MissionWaveTable == null)
		{
			ReadMissionWaveTable();
		}
		
		if(SkillTable == null)
		{
			ReadSkillTable();	
		}
		
		if(SkillInfoTable == null)
		{
			ReadSkillInfoTable();	
		}
		
		if(FacilitiesTable == null)
		{
			ReadFacilitiesTable();
		}
		
		if(TextTable == null)
		{
			ReadTextTable();
		}
		
		if(ComponentTable == null)
		{
			ReadComponentTable();
		}

		if(UpgradableWeaponTable == null)
		{
			ReadUpgradableWeaponTable();
		}
		
		if(UpgradableOutfitTable == null)
		{
			ReadUpgradableOutfitTable();
		}
		if(UpgradeMaterialTable == null)
		{
			ReadUpgradeMaterialTable();
		}
		// Every reader catches its own exceptions, so this restore is reached even when some
		// tables fail to load.
		System.Threading.Thread.CurrentThread.CurrentCulture = previousCulture;
		ReadTablesOver = true;
		// Keeps this object, and the component on it, from being destroyed when a new scene loads.
		DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// Reads the character table: two header lines, then one row per character with id, type,
	/// level, unlock wave level, hp and cost in columns 0 to 5.
	/// </summary>
	private void ReadCharacterTable()
	{
		try
		{
			TextAsset FileTxt = Resources.Load(CharacterTablePath) as TextAsset;
			if (FileTxt)
			{
				// Splitting on '\n' alone keeps empty entries, so a trailing newline leaves an
				// empty last line. A '\r' from Windows line endings is stripped from each row
				// below.
				string[] itemtxt = FileTxt.text.Split('\n');
				if (itemtxt == null)
				{
					throw new System.Exception();
				}
				
				// With 2 header lines, a file that splits into 12 lines yields 10 slots. If the
				// file has fewer than 2 lines, the size is negative, the allocation throws, and
				// the catch logs the error with the table still null.
				int dataCount = itemtxt.Length - IndexOffSet;
				CharacterTable = new CharacterData[dataCount];
				for (int i = 0; i < dataCount; i++)
				{
					itemtxt[i + IndexOffSet] = itemtxt[i + IndexOffSet].Replace("\r", string.Empty);
					
					// An empty row is skipped and leaves its slot null, which is why
					// GetCharacterData checks each slot for null.
					if (string.IsNullOrEmpty(itemtxt[i + IndexOffSet]))
					{
						continue;
					}
					CharacterTable[i] = new CharacterData();
					string[] data = itemtxt[i + IndexOffSet].Split('\t');
					CharacterTable[i].m_id = int.Parse(data[0]);
					CharacterTable[i].m_characterType = int.Parse(data[1]);
					CharacterTable[i].m_level = int.Parse(data[2]);
					CharacterTable[i].m_unlockWaveLevel = int.Parse(data[3]);
					CharacterTable[i].m_hp = float.Parse(data[4]);
					CharacterTable[i].m_cost = int.Parse(data[5]);
				}
			}
		}
		catch (System.Exception ex)
		{
			// The error is logged, not rethrown. The array was assigned before the loop, so rows
			// parsed before a bad row stay in the table and Awake will not read it again.
			Debug.LogError(ex);
		}
	}

	/// <summary>
	/// Compares the enum's integer value with m_characterType, together with the level. Returns the
	/// first matching row, or null when none matches or the table was never read.
	/// </summary>
	public static CharacterData GetCharacterData(Global.CharIndex type, int level)
	{
		if (CharacterTable != null)
		{
			int characterType = (int)type;
			for (int i = 0; i < CharacterTable.Length; i++)
			{
				if (CharacterTable[i] != null && CharacterTable[i].m_characterType == characterType && CharacterTable[i].m_level == level)
				{
					return CharacterTable[i];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Reads wave rows after three header lines. Unlike the character reader, the split itself
	/// drops empty lines, so slot indices count only non-empty lines.
	/// </summary>
	private void ReadWaveTable()
	{
		try
		{
			TextAsset FileTxt = Resources.Load(WaveTablePath) as TextAsset;
			if (FileTxt)
			{
				string[] itemtxt = FileTxt.text.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
				if (itemtxt == null)
				{
					throw new System.Exception();
				}
				
				// A single entry after splitting on '\n' means the text has no '\n' at all, so it
				// is split on '\r' to handle '\r'-only line endings. A file that really is one
				// line still gives one entry; dataCount is then -2, and the allocation throws into
				// the catch.
				if (itemtxt.Length == 1)
				{
					itemtxt = FileTxt.text.Split(new char[] { '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
				}
				
				int dataCount = itemtxt.Length - IndexOffSetNew;
				WaveTable = new WaveData[dataCount];
				for (int i = 0; i < dataCount; i++)
				{
					itemtxt[i + IndexOffSetNew] = itemtxt[i + IndexOffSetNew].Replace("\r", string.Empty);
					
					// Empty entries were already removed by the split, so this test only catches a
					// line that held nothing but '\r'.
					if (!string.IsNullOrEmpty(itemtxt[i + IndexOffSetNew]))
					{
						WaveTable[i] = new WaveData();
						string[] data = itemtxt[i + IndexOffSetNew].Split('\t');
						WaveTable[i].m_id = int.Parse(data[0]);
						WaveTable[i].m_level = int.Parse(data[1]);
						WaveTable[i].m_coin = int.Parse(data[2]);
						WaveTable[i].m_energy = int.Parse(data[3]);
						WaveTable[i].m_wipeOutEnergy = int.Parse(data[4]);
						WaveTable[i].m_battleIntensity = int.Parse(data[5]);
						WaveTable[i].m_drop1Id = int.Parse(data[6]);
						WaveTable[i].m_drop1Min = int.Parse(data[7]);
						WaveTable[i].m_drop1Max = int.Parse(data[8]);
						WaveTable[i].m_drop2Id = int.Parse(data[9]);
						WaveTable[i].m_drop2Min = int.Parse(data[10]);
						WaveTable[i].m_drop2Max = int.Parse(data[11]);
						WaveTable[i].m_specialDropId = int.Parse(data[12]);
						WaveTable[i].m_specialDropRate = float.Parse(data[13]);
						// A row needs at least 15 tab-separated fields, columns 0 to 14; a shorter
						// row throws and ends the read, keeping the rows before it.
						WaveTable[i].m_battlePoint = int.Parse(data[14]);
					}
				}
			}
		}
		catch (System.Exception ex)
		{
			Debug.LogError(ex);
		}
	}
	
	/// <summary>
	/// Reads only id, level and coin for mission waves into WaveData objects, after two header
	/// lines; no other WaveData field is set here.
	/// </summary>
	private void ReadMissionWaveTable()
	{
		try
		{
			TextAsset FileTxt = Resources.Load(MissionWaveTablePath) as TextAsset;
			if (FileTxt)
			{
				string[] itemtxt = FileTxt.text.Split('\n');
				if (itemtxt == null)
				{
					throw new System.Exception();
				}
				int dataCount = itemtxt.Length - IndexOffSet;
				MissionWaveTable = new WaveData[dataCount];
				for (int i = 0; i < dataCount; i++)
				{
					// Rows are not tested for emptiness here. An empty line, such as the one after
					// a trailing newline, makes int.Parse throw, and the empty catch ends the read
					// with the earlier rows kept.
					itemtxt[i + IndexOffSet] = itemtxt[i + IndexOffSet].Replace("\r", string.Empty);
					
					MissionWaveTable[i] = new WaveData();
					string[] data = itemtxt[i + IndexOffSet].Split('\t');
					MissionWaveTable[i].m_id = int.Parse(data[0]);
					MissionWaveTable[i].m_level = int.Parse(data[1]);
					MissionWaveTable[i].m_coin = int.Parse(data[2]);
				}
			}
		}
		catch
		{
		}
	}
	
	/// <summary>
	/// Returns the first wave row with a matching level. Null slots left by skipped lines are
	/// passed over.
	/// </summary>
	public static WaveData GetWaveData(int level)
	{
		if (WaveTable != null)
		{
			for (int i = 0; i < WaveTable.Length; i++)
			{
				if (WaveTable[i] != null && WaveTable[i].m_level == level)
				{
					return WaveTable[i];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Same scan as GetWaveData, over the mission waves, keyed only by level.
	/// </summary>
	public static WaveData GetMissionWaveData(int level)
	{
		if (MissionWaveTable != null)
		{
			for (int i = 0; i < MissionWaveTable.Length; i++)
			{
				if (MissionWaveTable[i] != null && MissionWaveTable[i].m_level == level)
				{
					return MissionWaveTable[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Reads the weapon system table after two header lines, with nine columns per row. Errors are
	/// swallowed silently, unlike the character reader, which logs them.
	/// </summary>
	private void ReadEquipmentTable()
	{
		try
		{
			TextAsset FileTxt = Resources.Load(WeaponSystemTablePath) as TextAsset;
			if (FileTxt)
			{
				string[] itemtxt = FileTxt.text.Split('\n');
				if (itemtxt == null)
				{
					throw new System.Exception();
				}
				
				int dataCount = itemtxt.Length - IndexOffSet;
				WeaponSystemTable = new WeaponSystemData[dataCount];
				for (int i = 0; i < dataCount; i++)
				{
					itemtxt[i + IndexOffSet] = itemtxt[i + IndexOffSet].Replace("\r", string.Empty);
					
					WeaponSystemTable[i] = new WeaponSystemData();
					string[] data = itemtxt[i + IndexOffSet].Split('\t');
					WeaponSystemTable[i].m_id = int.Parse(data[0]);
					WeaponSystemTable[i].m_characterType = int.Parse(data[1]);
					WeaponSystemTable[i].m_weaponType = int.Parse(data[2]);
					WeaponSystemTable[i].m_level = int.Parse(data[3]);
					WeaponSystemTable[i].m_unlockWaveLevel = int.Parse(data[4]);
					WeaponSystemTable[i].m_cost = int.Parse(data[5]);
					// Column 6 is kept as raw text; every other column is parsed as a number.
					WeaponSystemTable[i].m_icon = data[6];
					WeaponSystemTable[i].m_atkPow = float.Parse(data[7]);
					WeaponSystemTable[i].m_atkInterval = float.Parse(data[8]);
				}
			}
		}
		catch
		{
		}
	}
	
	/// <summary>
	/// Matches character type, weapon type and level together, comparing each enum by its integer
	/// value.
	/// </summary>
	public static WeaponSystemData GetWeaponSystemData(Global.CharIndex type, Global.WeaponType weaponType, int level)
	{
		if (WeaponSystemTable != null)
		{
			int characterType = (int)type;
			int weapon = (int)weaponType;
			for (int i = 0; i < WeaponSystemTable.Length; i++)
			{
				if (	WeaponSystemTable[i] != null &&
				    	WeaponSystemTable[i].m_characterType == characterType && 
				    	WeaponSystemTable[i].m_level == level && 
				    	WeaponSystemTable[i].m_weaponType == weapon)
				{
					return WeaponSystemTable[i];
				}
			}
		}
		return null;		
	}
	
	/// <summary>
	/// Reads upgradable weapon rows after three header lines, dropping empty lines, with the same
	/// '\r' fallback as the wave reader. Each row needs 22 fields, columns 0 to 21.
	/// </summary>
	private void ReadUpgradableWeaponTable()
	{
		try
		{
			TextAsset FileTxt = Resources.Load(UpgradableWeaponTablePath) as TextAsset;
			if (FileTxt)
			{
				string[] itemtxt = FileTxt.text.Split(new char[] { '\n' },      
	                  System.StringSplitOptions.RemoveEmptyEntries); 
				
				if (itemtxt == null)
				{
					throw new System.Exception();
				}
				
				if (itemtxt.Length == 1)
				{
					itemtxt = FileTxt.text.Split(new char[] { '\r' },      
		                  System.StringSplitOptions.RemoveEmptyEntries); 
				}
				
				int dataCount = itemtxt.Length - IndexOffSetNew;
				UpgradableWeaponTable = new UpgradableWeaponData[dataCount];
				for (int i = 0; i < dataCount; i++)
				{
					itemtxt[i + IndexOffSetNew] = itemtxt[i + IndexOffSetNew].Replace("\r", string.Empty);					
					UpgradableWeaponTable[i] = new UpgradableWeaponData();
					string[] data = itemtxt[i + IndexOffSetNew].Split('\t');
					UpgradableWeaponTable[i].m_id = int.Parse(data[0]);
					UpgradableWeaponTable[i].m_nextDataId = int.Parse(data[1]);
					UpgradableWeaponTable[i].m_order = int.Parse(data[2]);
					// The equipment index is parsed as a short to match the short key taken by
					// GetUpgradableWeaponData.
					UpgradableWeaponTable[i].m_equipIndex = short.Parse(data[3]);
					UpgradableWeaponTable[i].m_rank = int.Parse(data[4]);
					UpgradableWeaponTable[i].m_level = int.Parse(data[5]);
					UpgradableWeaponTable[i].m_maxLevel = int.Parse(data[6]);
					UpgradableWeaponTable[i].m_battleIntensity = int.Parse(data[7]);
					UpgradableWeaponTable[i].m_name = int.Parse(data[8]);
					UpgradableWeaponTable[i].m_icon = data[9];
					UpgradableWeaponTable[i].m_description = int.Parse(data[10]);
					UpgradableWeaponTable[i].m_attackPower = float.Parse(data[11]);
					UpgradableWeaponTable[i].m_attackInteval = float.Parse(data[12]);
					UpgradableWeaponTable[i].m_attackRadius = float.Parse(data[13]);
					UpgradableWeaponTable[i].m_softCurrency = int.Parse(data[14]);
					UpgradableWeaponTable[i].m_hardCurrency = int.Parse(data[15]);
					UpgradableWeaponTable[i].m_materialId = int.Parse(data[16]);
					UpgradableWeaponTable[i].m_materialCount = int.Parse(data[17]);
					UpgradableWeaponTable[i].m_unlockLevel = int.Parse(data[18]);				
					UpgradableWeaponTable[i].m_attributeType = int.Parse(data[19]);		
					UpgradableWeaponTable[i].m_attributeNumber = float.Parse(data[20]);		
					
					// The attribute type/number pair decides which single effect field receives
					// the value: 1 stun rate, 2 life restore rate, 3 pierce rate, 4 freeze rate.
					// Any other type sets none of them, while m_attributeType and
					// m_attributeNumber keep the raw pair. Example: type 3 with 0.25 sets
					// m_pierceRate to 0.25.
					if(UpgradableWeaponTable[i].m_attributeType == 1)
					{
						UpgradableWeaponTable[i].m_stunRate = UpgradableWeaponTable[i].m_attributeNumber;
					}
					else if(UpgradableWeaponTable[i].m_attributeType == 2)
					{
						 UpgradableWeaponTable[i].m_lifeRestoreRate = UpgradableWeaponTable[i].m_attributeNumber;
					}
					else if(UpgradableWeaponTable[i].m_attributeType == 3)
					{
						UpgradableWeaponTable[i].m_pierceRate = UpgradableWeaponTable[i].m_attributeNumber;
					}
					else if(UpgradableWeaponTable[i].m_attributeType == 4)
					{
						UpgradableWeaponTable[i].m_freezeRate = UpgradableWeaponTable[i].m_attributeNumber;
					}
					
					UpgradableWeaponTable[i].m_quality = int.Parse(data[21]);	
				}
			}
		}
		catch
		{
		}
	}
	
	/// <summary>
	/// Returns the first row matching equipment index, rank and level, or null.
	/// </summary>
	public static UpgradableWeaponData GetUpgradableWeaponData(short equipIndex, int rank, int level)
	{
		if (UpgradableWeaponTable != null)
		{
			for (int i = 0; i < UpgradableWeaponTable.Length; i++)
			{
				if (UpgradableWeaponTable[i].m_equipIndex == equipIndex
					&& UpgradableWeaponTable[i].m_rank  == rank
					&& UpgradableWeaponTable[i].m_level == level)
				{
					return UpgradableWeaponTable[i];
				}
			}
		}
		return null;		
	}
	
	/// <summary>
	/// Looks up a row by the id in column 0.
	/// </summary>
	public static UpgradableWeaponData GetUpgradableWeaponData(int id)
	{
		if (UpgradableWeaponTable != null)
		{
			for (int i = 0; i < UpgradableWeaponTable.Length; i++)
			{
				if (UpgradableWeaponTable[i].m_id  == id)
				{
					return UpgradableWeaponTable[i];
				}
			}
		}
		return null;		
	}
	
	/// <summary>
	/// Reads upgradable outfit rows after three header lines, with the same empty-line dropping and
	/// '\r' fallback as the weapon reader. Each row needs 21 fields, columns 0 to 20.
	/// </summary>
	private void ReadUpgradableOutfitTable()
	{
		try
		{
			TextAsset FileTxt = Resources.Load(UpgradableOutfitTablePath) as TextAsset;
			if (FileTxt)
			{
				string[] itemtxt = FileTxt.text.Split(new char[] { '\n' },      
	                  System.StringSplitOptions.RemoveEmptyEntries); 
				if (itemtxt == null)
				{
					throw new System.Exception();
				}
				
				if (itemtxt.Length == 1)
				{
					itemtxt = FileTxt.text.Split(new char[] { '\r' },      
	                  System.StringSplitOptions.RemoveEmptyEntries); 
				}
				
				int dataCount = itemtxt.Length - IndexOffSetNew;
				UpgradableOutfitTable = new UpgradableOutfitData[dataCount];
				for (int i = 0; i < dataCount; i++)
				{
					itemtxt[i + IndexOffSetNew] = itemtxt[i + IndexOffSetNew].Replace("\r", string.Empty);					
					UpgradableOutfitTable[i] = new UpgradableOutfitData();
					string[] data = itemtxt[i + IndexOffSetNew].Split('\t');
					UpgradableOutfitTable[i].m_id = int.Parse(data[0]);
					UpgradableOutfitTable[i].m_nextDataId = int.Parse(data[1]);
					UpgradableOutfitTable[i].m_order = int.Parse(data[2]);
					UpgradableOutfitTable[i].m_equipIndex = short.Parse(data[3]);
					UpgradableOutfitTable[i].m_category = int.Parse(data[4]);
					UpgradableOutfitTable[i].m_rank = int.Parse(data[5]);
					UpgradableOutfitTable[i].m_level = int.Parse(data[6]);
					UpgradableOutfitTable[i].m_maxLevel = int.Parse(data[7]);
					UpgradableOutfitTable[i].m_battleIntensity = int.Parse(data[8]);
					UpgradableOutfitTable[i].m_name = int.Parse(data[9]);
					UpgradableOutfitTable[i].m_icon = data[10];
					UpgradableOutfitTable[i].m_description = int.Parse(data[11]);
					UpgradableOutfitTable[i].m_softCurrency = int.Parse(data[12]);
					UpgradableOutfitTable[i].m_hardCurrency = int.Parse(data[13]);
					UpgradableOutfitTable[i].m_materialId = int.Parse(data[14]);
					UpgradableOutfitTable[i].m_materialCount = int.Parse(data[15]);
					UpgradableOutfitTable[i].m_unlockLevel = int.Parse(data[16]);
					UpgradableOutfitTable[i].m_hitpoint = int.Parse(data[17]);
					UpgradableOutfitTable[i].m_attributeType = int.Parse(data[18]);		
					UpgradableOutfitTable[i].m_attributeNumber = float.Parse(data[19]);		
					// The attribute pair is parsed again into locals used to pick the effect
					// field; they hold the same values stored just above.
					int attributeType = int.Parse(data[18]);		
					float attributeValue = float.Parse(data[19]);		
					
					// Type 1 sets attack radius, 2 shield, 3 move speed, 4 base extra hp; other
					// types set none of them. Example: type 2 with 50 gives m_shield 50.
					if(attributeType == 1)
					{
						UpgradableOutfitTable[i].m_attackRadius = attributeValue;
					}
					else if(attributeType == 2)
					{
						UpgradableOutfitTable[i].m_shield = attributeValue;
					}
					else if(attributeType == 3)
					{
						UpgradableOutfitTable[i].m_moveSpeed = attributeValue;
					}
					else if(attributeType == 4)
					{
						UpgradableOutfitTable[i].m_baseExtraHp = attributeValue;
					}

					UpgradableOutfitTable[i].m_quality = int.Parse(data[20]);		
				}
			}
		}
		catch
		{
		}
	}
	
	/// <summary>
	/// The same three-key lookup as for weapons; the parameter named type is compared with
	/// m_equipIndex.
	/// </summary>
	public static UpgradableOutfitData GetUpgradableOutfitData(short type, int rank, int level)
	{
		if (UpgradableOutfitTable != null)
		{
			for (int i = 0; i < UpgradableOutfitTable.Length; i++)
			{
				if (UpgradableOutfitTable[i].m_equipIndex == type
					&& UpgradableOutfitTable[i].m_rank  == rank
					&& UpgradableOutfitTable[i].m_level == level)
				{
					return UpgradableOutfitTable[i];
				}
			}
		}
		return null;		
	}
	
	public static UpgradableOutfitData GetUpgradableOutfitData(int id)
	{
		if (UpgradableOutfitTable != null)
		{
			for (int i = 0; i < UpgradableOutfitTable.Length; i++)
			{
				if (UpgradableOutfitTable[i].m_id == id)
				{
					return UpgradableOutfitTable[i];
				}
			}
		}
		return null;		
	}
	
	/// <summary>
	/// Reads upgrade materials after three header lines, with seven columns per row and the same
	/// split and fallback as the other three-header readers.
	/// </summary>
	private void ReadUpgradeMaterialTable()
	{
		try
		{
			TextAsset FileTxt = Resources.Load(UpgradeMaterialTablePath) as TextAsset;
			if (FileTxt)
			{
				string[] itemtxt = FileTxt.text.Split(new char[] { '\n' },      
	                  System.StringSplitOptions.RemoveEmptyEntries); 
				
				if (itemtxt == null)
				{
					throw new System.Exception();
				}
				
				
				if (itemtxt.Length == 1)
				{
					itemtxt = FileTxt.text.Split(new char[] { '\r' },      
		                  System.StringSplitOptions.RemoveEmptyEntries); 
				}
				
				int dataCount = itemtxt.Length - IndexOffSetNew;
				UpgradeMaterialTable = new UpgradeMaterialData[dataCount];
				for (int i = 0; i < dataCount; i++)
				{
					itemtxt[i + IndexOffSetNew] = itemtxt[i + IndexOffSetNew].Replace("\r", string.Empty);
					
					UpgradeMaterialTable[i] = new UpgradeMaterialData();
					string[] data = itemtxt[i + IndexOffSetNew].Split('\t');
					UpgradeMaterialTable[i].m_id = int.Parse(data[0]);
					UpgradeMaterialTable[i].m_type = short.Parse(data[1]);
					UpgradeMaterialTable[i].m_equipType = int.Parse(data[2]);
					UpgradeMaterialTable[i].m_name = int.Parse(data[3]);
					UpgradeMaterialTable[i].m_description = int.Parse(data[4]);
					UpgradeMaterialTable[i].m_rank = int.Parse(data[5]);
					UpgradeMaterialTable[i].m_creditPrice = int.Parse(data[6]);
				}
			}
		}
		catch
		{
		}
	}
	
	/// <summary>
	/// Builds the icon name from the id alone, without consulting the table. D2 pads to at least
	/// two digits, so id 7 gives MaterialIcon07 and id 12 gives MaterialIcon12.
	/// </summary>
	public static string GetUpgradableMaterialIcon(int id)
	{
		return string.Format("MaterialIcon{0:D2}", id);
	}
	
	/// <summary>
	/// Returns 0 when the material table was never read.
	/// </summary>
	public static int GetUpgradableMaterialCount()
	{
		if (UpgradeMaterialTable != null)
		{
			return UpgradeMaterialTable.Length;
		}
		return 0;		
	}
	
	/// <summary>
	/// The index is used directly. Callers must keep it between 0 and GetUpgradableMaterialCount()
	/// minus 1, or the array access throws.
	/// </summary>
	public static UpgradeMaterialData GetUpgradableMaterialDataByIndex(int i)
	{
		if (UpgradeMaterialTable != null)
		{
			return UpgradeMaterialTable[i];
		}
		return null;		
	}
	
	/// <summary>
	/// Linear scan by material id; returns null when nothing matches.
	/// </summary>
	public static UpgradeMaterialData GetUpgradableMaterialData(int id)
	{
		if (UpgradeMaterialTable != null)
		{
			for (int i = 0; i < UpgradeMaterialTable.Length; i++)
			{
				if (UpgradeMaterialTable[i].m_id == id)
				{
					return UpgradeMaterialTable[i];
				}
			}
		}
		return null;		
	}
	
	/// <summary>
	/// Reads id, English and Chinese text columns after two header lines.
	/// </summary>
	private void ReadTextTable()
	{
		try
		{
			TextAsset FileTxt = Resources.Load(TextTablePath) as TextAsset;
			if (FileTxt)
			{
				string[] itemtxt = FileTxt.text.Split('\n');
			
				if (itemtxt == null)
				{
					throw new System.Exception();
				}
				
				int dataCount = itemtxt.Length - IndexOffSet;
				TextTable = new DirectorData[dataCount];
				for (int i = 0; i < dataCount; i++)
				{
					itemtxt[i + IndexOffSet] = itemtxt[i + IndexOffSet].Replace("\r", string.Empty);
					
					TextTable[i] = new DirectorData();
					string[] data = itemtxt[i + IndexOffSet].Split('\t');
					TextTable[i].m_id = int.Parse(data[0]);										
					TextTable[i].m_English = data[1];					
					TextTable[i].m_Chinese = data[2];
				}
			}
		}
		catch
		{
		}
	}
	
	//trigger text data
	public static string GetTextDataByID(TextDataEnum Id, TextDataEnum type = TextDataEnum.INVALID)
	{
		// The enum value is cast to int and used as the row index, so its integer values must line
		// up with the row positions.
		return GetTextDataByID((int)Id, type);
	}

	/// <summary>
	/// Id is used as an array index, not compared with m_id, so Id 0 picks the third line of the
	/// file. When type is INVALID, Global.LanguageType is used; a language not listed falls back to
	/// the Chinese text. An out-of-range Id or an unread table gives an empty string.
	/// </summary>
	public static string GetTextDataByID(int Id, TextDataEnum type = TextDataEnum.INVALID)
	{
		if (TextTable != null)
		{
			if(type == TextDataEnum.INVALID)
			{
				type = Global.LanguageType;
			}
			if (Id >= 0 && Id < TextTable.Length)
			{
				if (type == TextDataEnum.CHINESE)
				{
					return TextTable[Id].m_Chinese;
				}
				else if (type == TextDataEnum.KOREAN)
				{
					return TextTable[Id].m_Korea;
				}
				else if (type == TextDataEnum.TURKEY)
				{
					return TextTable[Id].m_Turkey;
				}
				else if (type == TextDataEnum.ARABIC)
				{
					return TextTable[Id].m_Arabic;
				}
				else if (type == TextDataEnum.CHINESETRA)
				{
					return TextTable[Id].m_ChineseTra;
				}
				else if (type == TextDataEnum.JAPANESE)
				{
					return TextTable[Id].m_Japanese;
				}
				else if (type == TextDataEnum.ENGLISH)
				{
					return TextTable[Id].m_English;
				}
				return TextTable[Id].m_Chinese;
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Reads skill rows after two header lines, with 14 columns per row, 0 to 13.
	/// </summary>
	private void ReadSkillTable()
	{
		try
		{
			TextAsset FileTxt = Resources.Load(SkillTablePath) as TextAsset;
			if (FileTxt)
			{
				string[] itemtxt = FileTxt.text.Split('\n');
				if (itemtxt == null)
				{
					throw new System.Exception();
				}
				
				int dataCount = itemtxt.Length - IndexOffSet;
				SkillTable = new SkillData[dataCount];
				for (int i = 0; i < dataCount; i++)
				{
					itemtxt[i + IndexOffSet] = itemtxt[i + IndexOffSet].Replace("\r", string.Empty);
					
					SkillTable[i] = new SkillData();
					string[] data = itemtxt[i + IndexOffSet].Split('\t');
					SkillTable[i].m_id = int.Parse(data[0]);
					SkillTable[i].m_type = int.Parse(data[1]);
					SkillTable[i].m_level = int.Parse(data[2]);
					SkillTable[i].m_unlock_level = int.Parse(data[3]);
					SkillTable[i].m_upgrade_cost = int.Parse(data[4]);
					SkillTable[i].m_duration = float.Parse(data[5]);
					SkillTable[i].m_energy_orb_number = int.Parse(data[6]);
					SkillTable[i].m_valkyrie_number = int.Parse(data[7]);
					SkillTable[i].m_attack_power = int.Parse(data[8]);
					SkillTable[i].m_attack_interval = float.Parse(data[9]);
					SkillTable[i].m_radius = float.Parse(data[10]);
					SkillTable[i].m_slowTime = float.Parse(data[11]);
					SkillTable[i].m_shieldHp = int.Parse(data[12]);
					SkillTable[i].m_skillCd = float.Parse(data[13]);
				}
			}
		}
		catch
		{
		}
	}
	
	/// <summary>
	/// Returns the first skill row matching type and level, or null.
	/// </summary>
	public static SkillData GetSkillData(int type, int level)
	{
		if (SkillTable != null)
		{
			for (int i = 0; i < SkillTable.Length; i++)
			{
				if (SkillTable[i].m_type == type && SkillTable[i].m_level == level)
				{
					return SkillTable[i];
				}
			}
		}
		return null;
	}
	
	private void ReadSkillInfoTable()
	{
		try
		{
			TextAsset FileTxt = Resources.Load(SkillInfoTablePath) as TextAsset;
			if (FileTxt)
			{
				string[] itemtxt = FileTxt.text.Split('\n');
				if (itemtxt == null)
				{
					throw new System.Exception();
				}
				
				// Same '\r'-only fallback as the other newer tables, but without
				// RemoveEmptyEntries: an empty line, such as a trailing one, is skipped below.
				if (itemtxt.Length == 1)
				{
					itemtxt = FileTxt.text.Split('\r');
				}
				
				// Because empty entries are kept here, a trailing empty line still takes a slot,
				// which stays null; GetSkillInfo skips such slots.
				int dataCount = itemtxt.Length - IndexOffSetNew;
				SkillInfoTable = new SkillInfoData[dataCount];
				for (int i = 0; i < dataCount; i++)
				{
					itemtxt[i + IndexOffSetNew] = itemtxt[i + IndexOffSetNew].Replace("\r", string.Empty);
					
					if (string.IsNullOrEmpty(itemtxt[i + IndexOffSetNew]))
					{
						continue;
					}
					SkillInfoTable[i] = new SkillInfoData();
					string[] data = itemtxt[i + IndexOffSetNew].Split('\t');
					SkillInfoTable[i].m_id = int.Parse(data[0]);
					SkillInfoTable[i].m_prefab = data[1];
					SkillInfoTable[i].m_type = int.Parse(data[2]);
					SkillInfoTable[i].m_unlockLevel = int.Parse(data[3]);
					SkillInfoTable[i].m_order = int.Parse(data[4]);
					SkillInfoTable[i].m_icon = data[5];
					SkillInfoTable[i].m_name = int.Parse(data[6]);
					SkillInfoTable[i].m_description = int.Parse(data[7]);
				}
			}
		}
		catch (System.Exception ex)
		{
			Debug.LogError(ex);
		}
	}
	
	/// <summary>
	/// Matches m_prefab with string.Equals, so the comparison is exact and case-sensitive, and a
	/// null prefab argument matches nothing.
	/// </summary>
	public static SkillInfoData GetSkillInfo(string prefab)
	{
		if (SkillInfoTable != null)
		{
			for (int i = 0; i < SkillInfoTable.Length; i++)
			{
				if (SkillInfoTable[i] != null && SkillInfoTable[i].m_prefab != null && SkillInfoTable[i].m_prefab.Equals(prefab))
				{
					return SkillInfoTable[i];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Reads components after two header lines, with 23 columns per row, 0 to 22.
	/// </summary>
	private void ReadComponentTable()
	{
		try
		{
			TextAsset FileTxt = Resources.Load(ComponentTablePath) as TextAsset;
			if (FileTxt)
			{
				string[] itemtxt = FileTxt.text.Split('\n');
				if (itemtxt == null)
				{
					throw new System.Exception();
				}
				if (itemtxt.Length == 1)
				{
					// This '\r' fallback keeps empty entries, unlike the fallback in the
					// three-header readers.
					itemtxt = FileTxt.text.Split('\r');
				}

				int dataCount = itemtxt.Length - IndexOffSet;
				ComponentTable = new ComponentData[dataCount];
				for (int i = 0; i < dataCount; i++)
				{
					itemtxt[i + IndexOffSet] = itemtxt[i + IndexOffSet].Replace("\r", string.Empty);
					
					ComponentTable[i] = new ComponentData();
					string[] data = itemtxt[i + IndexOffSet].Split('\t');
					ComponentTable[i].m_id = int.Parse(data[0]);
					ComponentTable[i].m_type = int.Parse(data[1]);
					ComponentTable[i].m_level = int.Parse(data[2]);
					ComponentTable[i].m_equipCoinCost = int.Parse(data[3]);
					ComponentTable[i].m_upgradeCoinCost = int.Parse(data[4]);
					ComponentTable[i].m_equipGemCost = int.Parse(data[5]);
					ComponentTable[i].m_upgradeGemCost = int.Parse(data[6]);
					ComponentTable[i].m_hpPercent = float.Parse(data[7]);
					ComponentTable[i].m_atkPercent = float.Parse(data[8]);
					ComponentTable[i].m_atkValue = float.Parse(data[9]);
					ComponentTable[i].m_upgradePossibility = float.Parse(data[10]);
					ComponentTable[i].m_dizzyPossibility = float.Parse(data[11]);
					ComponentTable[i].m_dizzyTime = float.Parse(data[12]);
					ComponentTable[i].m_damagePossibility = float.Parse(data[13]);
					ComponentTable[i].m_damagePercent = float.Parse(data[14]);
					ComponentTable[i].m_damageTime = float.Parse(data[15]);
					ComponentTable[i].m_damageIntervel = float.Parse(data[16]);
					ComponentTable[i].m_immunityPossibility = float.Parse(data[17]);
					ComponentTable[i].m_immunityPercent = float.Parse(data[18]);
					ComponentTable[i].m_revivePercent = float.Parse(data[19]);
					ComponentTable[i].m_reviveDizzyTime = float.Parse(data[20]);
					ComponentTable[i].m_speedPercent = float.Parse(data[21]);
					ComponentTable[i].m_radiusPercent = float.Parse(data[22]);
				}
			}
		}
		catch
		{
		}
	}
	
	/// <summary>
	/// Returns the first component row matching type and level, or null.
	/// </summary>
	public static ComponentData GetComponentData(int componentType, int level)
	{
		if (ComponentTable != null)
		{
			for (int i = 0; i < ComponentTable.Length; i++)
			{
				if (ComponentTable[i].m_type == componentType && ComponentTable[i].m_level == level)
				{
					return ComponentTable[i];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Reads facilities after two header lines, with 10 columns per row, 0 to 9.
	/// </summary>
	private void ReadFacilitiesTable()
	{
		try
		{
			TextAsset FileTxt = Resources.Load(FacilitiesTablePath) as TextAsset;
			if (FileTxt)
			{
				string[] itemtxt = FileTxt.text.Split('\n');
				if (itemtxt == null)
				{
					throw new System.Exception();
				}

				int dataCount = itemtxt.Length - IndexOffSet;
				FacilitiesTable = new FacilitiesData[dataCount];
				for (int i = 0; i < dataCount; i++)
				{
					itemtxt[i + IndexOffSet] = itemtxt[i + IndexOffSet].Replace("\r", string.Empty);
					
					FacilitiesTable[i] = new FacilitiesData();
					string[] data = itemtxt[i + IndexOffSet].Split('\t');
					FacilitiesTable[i].m_id = int.Parse(data[0]);
					FacilitiesTable[i].m_type = int.Parse(data[1]);
					FacilitiesTable[i].m_level = int.Parse(data[2]);
					FacilitiesTable[i].m_unlockLevel = int.Parse(data[3]);
					FacilitiesTable[i].m_upgradeCost = int.Parse(data[4]);
					FacilitiesTable[i].m_hp = int.Parse(data[5]);
					FacilitiesTable[i].m_radius = float.Parse(data[6]);
					FacilitiesTable[i].m_attackPow = int.Parse(data[7]);
					FacilitiesTable[i].m_attackInterval = float.Parse(data[8]);
					FacilitiesTable[i].m_attackNum = int.Parse(data[9]);
				}
			}
		}
		catch
		{
		}
	}
	
	/// <summary>
	/// Returns the first facility row matching type and level; m_facilitiesPool calls it with level
	/// 1 for each type.
	/// </summary>
	public static FacilitiesData GetFacilitiesData(int type, int level)
	{
		if (FacilitiesTable != null)
		{
			for (int i = 0; i < FacilitiesTable.Length; i++)
			{
				if (FacilitiesTable[i].m_type == type && FacilitiesTable[i].m_level == level)
				{
					return FacilitiesTable[i];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// The shop's auto-add (UIShop.AutoAddSkillAndFacilities) counts the skills by their place in
	/// DataCache.m_stringSkill (m_key: the skill prefab name) and the facilities by type.
	/// </summary>
	public class PoolItem
	{
		public string m_key;
	}
	
	/// <summary>
	/// Builds a new list on each get, with one PoolItem per string in DataCache.m_stringSkill, in
	/// the same order, so an item's position equals its place there.
	/// </summary>
	public static List<PoolItem> m_skillPool
	{
		get
		{
			List<PoolItem> pool = new List<PoolItem>();
			foreach (string skill in DataCache.m_stringSkill)
			{
				PoolItem item = new PoolItem();
				item.m_key = skill;
				pool.Add(item);
			}
			return pool;
		}
	}
	
	/// <summary>
	/// Builds a new list on each get, with one entry per facility type from 0 to
	/// FacilitiesManager.Facilities.MAX_NUM minus 1, each holding that type's level-1 row. A type
	/// without such a row adds null, so the list length always equals the type count and each index
	/// equals its type.
	/// </summary>
	public static List<FacilitiesData> m_facilitiesPool
	{
		get
		{
			List<FacilitiesData> pool = new List<FacilitiesData>();
			for (int type = 0; type < (int)FacilitiesManager.Facilities.MAX_NUM; type++)
			{
				pool.Add(GetFacilitiesData(type, 1));
			}
			return pool;
		}
	}
	
	/// <summary>
	/// The place of an equipment name in a list of names, -1 when it is not there.
	/// </summary>
	public static int GetIndexForEquipment(List<string> list, string name)
	{
		// List.IndexOf uses default string equality, which is ordinal and case-sensitive, and
		// returns the first occurrence.
		return list.IndexOf(name);
	}
	
	private void ReadBufferTable()
	{
		
	}
	
	/// <summary>
	/// Returns the row at position Id, or null when the table is null or Id is out of range.
	/// </summary>
	public static BufferData GetBufferTableByID(int Id)
	{
		if (BufferTable != null)
		{
			if (Id >= 0 && Id < BufferTable.Length)
			{
				return BufferTable[Id];
			}
		}
		return null;
	}
	
	//same data table be progressed by awake() at different class object
	private void ReadItemTable()
	{
		try
		{
			TextAsset FileTxt = Resources.Load(ItemTablePath) as TextAsset;
			if (FileTxt)
			{
				string[] itemtxt = FileTxt.text.Split('\n');
				if (itemtxt == null)
				{
					throw new System.Exception();
				}
				
				// Two header lines are skipped; every slot after them is filled, with no
				// empty-line check.
				int dataCount = itemtxt.Length - IndexOffSet;
				ItemTable = new ItemData[dataCount];
				for (int i = 0; i < dataCount; i++)
				{
					itemtxt[i + IndexOffSet] = itemtxt[i + IndexOffSet].Replace("\r", string.Empty);
					
					ItemTable[i] = new ItemData();
					string[] data = itemtxt[i + IndexOffSet].Split('\t');
					ItemTable[i].m_id = int.Parse(data[0]);
					ItemTable[i].m_Type = int.Parse(data[1]);
					ItemTable[i].m_Level = int.Parse(data[2]);
					ItemTable[i].m_UnLockWaveLevel = int.Parse(data[3]);
					ItemTable[i].m_UpgradeMoney = int.Parse(data[4]);
					// Columns are not read in file order: column 5 is recovery, 6 duration, 7
					// shield hp and 8 radius. These indices must follow any change to the file
					// layout.
					ItemTable[i].m_Duration = float.Parse(data[6]);
					ItemTable[i].m_Radius = float.Parse(data[8]);
					ItemTable[i].m_Recovery = int.Parse(data[5]);
					ItemTable[i].m_shieldHp = float.Parse(data[7]);
					ItemTable[i].m_attackPower = int.Parse(data[9]);
					ItemTable[i].m_slowTime = float.Parse(data[10]);
					ItemTable[i].m_attackInterval = float.Parse(data[11]);
					ItemTable[i].m_skillCd = float.Parse(data[12]);
				}
			}
		}
		catch
		{
		}
	}
	
	/// <summary>
	/// Returns the first item row matching type and level; null slots are passed over.
	/// </summary>
	public static ItemData GetItemData(int itemType, int itemLevel)
	{
		if (ItemTable != null)
		{
			for (int i = 0; i < ItemTable.Length; i++)
			{
				if (ItemTable[i] != null && ItemTable[i].m_Type == itemType && ItemTable[i].m_Level == itemLevel)
				{
					return ItemTable[i];
				}
			}
		}
		return null;
	}
}
