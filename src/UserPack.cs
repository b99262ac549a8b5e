/*
 * Holds the item store: shared item instances, an mp counter that pays for items and upgrades, and
 * spawners for coin, gem and blueprint pickups. Awake instantiates each prefab slot that carries
 * an Item component as a child and stores it in static m_ItemList at the same index. An
 * Item.ItemType cast to int then addresses its item in the static lookups, which need no instance.
 * Active points to the most recently awakened instance and is cleared in OnDestroy. LateUpdate
 * raycasts a press of pointer 0 onto the ground while SetCurUseingItem has an item armed, and
 * passes the hit point to PutRobotInScene.
 */
using UnityEngine;
using System.Collections.Generic;
using Mono;
public class UserPack : MonoBehaviour 
{
    public GameObject m_coinPrefab;
	public GameObject m_gemPrefab;
    public GameObject m_blueprintPrefab;
	

    public const int MpLevelNum = 4;                            //mp upgrade num
    private int m_currentMpLevel;                               //current mp level
    private float m_mpTimer;                                    //庫存累積倒數計時器
    public GameObject[] m_ItemListPerfab = new GameObject[9];
    public int m_initItemMp = 10;
    private int m_itemMp = 10;  /* defualt 10*/

    /// <summary>
    /// Parallel tables indexed by m_currentMpLevel from 0 to MpLevelNum - 1: the mp cap, the timer
    /// period, and the cost of leaving that level. Inspector values may replace them, and each
    /// needs at least MpLevelNum entries.
    /// </summary>
    public int[]    m_maxMp = new int[] { 500, 70, 105, 155 };
    public float[]  m_timePerMpIncrease = new float[] { 2.0f, 1.5f, 1.0f, .5f };
    public int[]    m_upgradeMp = new int[] { 501, 50, 80, 100 };

    /// <summary>
    /// Static, so every UserPack shares it; a later Awake overwrites only the slots whose prefab
    /// carries an Item.
    /// </summary>
    static GameObject[] m_ItemList = new GameObject[9];
    public static UserPack Active = null;
    static Item.ItemType UseingItemType = Item.ItemType.NONE;
	static GameObject ItemCreateGoPerfab = null;
	void Awake()
	{
        m_itemMp = m_initItemMp;
        for (int i = 0; i < MpLevelNum; ++i)
        {
            if (DataCache.CurrentPlayerInfo != null)
            {
                DataCache.CurrentPlayerInfo.LoadItemLevel(i);
            }
        }

        //Item Idx assign to List Idx!
		for( int i = 0; i < m_ItemListPerfab.Length; ++i )
		{
			if( m_ItemListPerfab[i] )
			{
				Item tempItem = m_ItemListPerfab[i].GetComponent(typeof(Item)) as Item;
				if( tempItem )
				{
					GameObject item = (GameObject)Instantiate(m_ItemListPerfab[i]);
					item.transform.parent = this.transform;
					m_ItemList[i] = item ;
				}
			}
		}
		Active = this;
	}
    void Start()
	{
	}
	void Update() 
    {
        // Each time the timer passes the current level's period it drops by one period, and mp is
        // clamped to the level's cap; mp itself is not raised here. At level 0 with period 2.0, a
        // timer of 2.05 becomes 0.05.
        m_mpTimer += Time.deltaTime;
        if (m_mpTimer > m_timePerMpIncrease[m_currentMpLevel])
        {
            m_mpTimer -= m_timePerMpIncrease[m_currentMpLevel];
            // 超過道具上限,捨棄多餘道具
            if (m_itemMp > m_maxMp[m_currentMpLevel])
            {
                m_itemMp = m_maxMp[m_currentMpLevel];
            }
        }
    }
    public static void SetCurUseingItem(Item.ItemType type, GameObject robotPerfab)
	{
        // Works as a toggle. Passing the armed type again disarms it but keeps the old prefab. Any
        // other type arms it and replaces the prefab, even with null, in which case
        // IsCurUseingItem stays false.
        if (UseingItemType == type)
        {
            UseingItemType = Item.ItemType.NONE;
        }
        else
        {
        UseingItemType = type;
        ItemCreateGoPerfab = robotPerfab;
		}
	}
	public static bool IsCurUseingItem()
	{
		if( UseingItemType != Item.ItemType.NONE && ItemCreateGoPerfab != null )
		{
			return true;
		}
		return false;
	}
	public static Item.ItemType GetUseingItemType()
	{
		return UseingItemType;
	}
	public void PutRobotInScene( Vector3 pos )
	{
		// Checks that the armed type indexes a live Item in the table, returning silently when any
		// check fails.
		if( UseingItemType != Item.ItemType.NONE && ItemCreateGoPerfab != null )
		{
            int listIdx = (int)UseingItemType;
            if (listIdx < 0 || listIdx >= m_ItemList.Length)
                return;

            if (m_ItemList[listIdx] == null)
                return;

            Item item = m_ItemList[listIdx].GetComponent(typeof(Item)) as Item;

            if (item == null)
            {
                return;
            }
		}
	}


    /// <summary>
    ///  Upgrade Mp
    /// </summary>
    public void UpgradeMp()
    {
        if (m_currentMpLevel == MpLevelNum - 1)
        {
            return;
        }

        // Charges the cost of the level being left, then advances; a store short of the cost is
        // left as it is.
        if (m_itemMp < m_upgradeMp[m_currentMpLevel])
        {
            return;
        }
        // At level 1 with 60 mp, paying m_upgradeMp[1] = 50 leaves 10 mp at level 2, whose cap is
        // 105.
        m_itemMp -= m_upgradeMp[m_currentMpLevel++];
    }

    /// <summary>
    ///  Get User mp level
    /// </summary>
    /// <returns></returns>
    public int GetMpLevel()
    {
        return m_currentMpLevel;
    }

    public int GetItemMp()
    {
        return m_itemMp;
    }
    private bool IsMpFull()
    {
        return m_itemMp >= m_maxMp[m_currentMpLevel];
    }

	public  void InitCoin( Vector3 pos , int num)
	{
		// Spawns from Active's prefab rather than this instance's, so nothing happens until some
		// UserPack has awakened; num goes to CollectAi.Init with the MONEY type.
		if( Active && Active.m_coinPrefab )
		{
			GameObject coin = (GameObject)Instantiate(Active.m_coinPrefab, pos, Quaternion.identity);
			if( coin )
			{
				CollectAi coinAi = coin.GetComponent<CollectAi>();
				if (coinAi != null)
				{
					coinAi.Init(CollectAi.CollectType.MONEY , num);
				}
			}
		}
	}
	
	public  void InitGem( Vector3 pos , int num)
	{
		if( Active && Active.m_gemPrefab )
		{
			GameObject gem = (GameObject)Instantiate(Active.m_gemPrefab, pos, Quaternion.identity);
			if( gem )
			{
				CollectAi coinAi = gem.GetComponent<CollectAi>();
				if (coinAi != null)
				{
					coinAi.Init(CollectAi.CollectType.GEM , num );
				}
			}
		}
	}

    public void InitBlueprint(Vector3 pos, string equipName, int nameId)
    {
        if (Active && Active.m_blueprintPrefab)
        {
            GameObject bp = (GameObject)Instantiate(Active.m_blueprintPrefab, pos, Quaternion.identity);
            if (bp)
            {
                CollectAi coinAi = bp.GetComponent<CollectAi>();
                if (coinAi != null)
                {
                    coinAi.Init(CollectAi.CollectType.BLUEPRINT, equipName, nameId);
                }
            }
        }
    }
    
    /// <summary>
    ///  Add mp
    /// </summary>
    /// <param name="num"></param>
    public bool AddItemMp( int num )
    {
        // Only positive amounts are accepted, and the result is clamped to the current level's
        // cap; zero or negative num changes nothing and returns false. At level 2 holding 100,
        // adding 20 yields 105.
        if( num > 0 )
        {
            m_itemMp += num ;

            // 防止小于0
            if( m_itemMp < 0 )
                m_itemMp = 0 ;

            // 不允许超过最大值
            if( m_itemMp > m_maxMp[ m_currentMpLevel ] )
                m_itemMp = m_maxMp[ m_currentMpLevel ] ;

            return true ;
        }

        return false ;
    }

    /// <summary>
    ///  减mp
    /// </summary>
    /// <param name="num"></param>
    public bool SubItemMp(int num)
    {
        // Floors at 0 instead of refusing, so taking more than is held still returns true. The
        // result only says num was positive, not that enough mp was held.
        if( num > 0 )
        {
            m_itemMp -= num;

            // 防止小于0
            if( m_itemMp < 0 )
                m_itemMp = 0;

            // 不允许超过最大值
            if( m_itemMp > m_maxMp[ m_currentMpLevel ] )
                m_itemMp = m_maxMp[ m_currentMpLevel ] ;

            return true ;
        }

        return false;
    }
	void LateUpdate()
	{   
		// The ground raycast reaches 1000 units. A press that misses the ground leaves the item
		// armed.
		if (GameInput.OnPressed(0) && IsCurUseingItem() )
        {
            Ray ray = Camera.main.ScreenPointToRay(GameInput.GetMousePoint(0));

            RaycastHit hit;
            //判断射线是否撞中地板
            if (Physics.Raycast(ray, out hit, 1000, 1 << LayerMask.NameToLayer(Global.Bg_Layer)))
            {
				PutRobotInScene( hit.point );
			}
		}
	}
	public static int GetItemListSize()
	{
		return m_ItemList.Length;
	}
	public static Item GetItemByType( Item.ItemType type )
	{
        int listIdx = (int)type;

        if (m_ItemList == null)
            return null;

		if( listIdx >= 0 && listIdx < m_ItemList.Length && m_ItemList[listIdx] )
		{
			Item item = m_ItemList[listIdx].GetComponent(typeof(Item)) as Item;
			return item ;		// 这里从通用配置表返回物品信息
		}

		return null ;
	}
	
	/// <summary>
	/// Same lookup as GetItemByType, without the null check on the table.
	/// </summary>
	public static Item GetItem( Item.ItemType type )
	{
		int listIdx = (int)type;
		if( listIdx >= 0 && listIdx < m_ItemList.Length && m_ItemList[listIdx] )
		{
			Item item = m_ItemList[listIdx].GetComponent(typeof(Item)) as Item;
			if( item )
			{
				return item ;
			}
		}
		return null ;
	}
	/// <summary>
	/// Linear search by UI_NAME that returns the first match in slot order, or null when none
	/// matches.
	/// </summary>
	public static Item GetItem( string UIname )
	{
		for( int i = 0; i < m_ItemList.Length; ++i )
		{
			if( !m_ItemList[i] )
				continue;

			Item ItemInfo = m_ItemList[i].GetComponent(typeof(Item)) as Item;
			if( ItemInfo && ItemInfo.UI_NAME == UIname )
			{
				return ItemInfo;
			}
		} 
		return null ;	
	}
	/// <summary>
	/// Returns the item's own UseItem result; an out-of-range type or an empty slot gives false.
	/// </summary>
	public static bool UserItem(Item.ItemType type, GameObject user)
	{
        int listIdx = (int)type;

        if (m_ItemList == null )
            return false;

		if( listIdx >= 0 && listIdx < m_ItemList.Length && m_ItemList[listIdx] )
		{
			Item item = m_ItemList[listIdx].GetComponent(typeof(Item)) as Item;
			if( item )
			{
				return item.UseItem( user );
			}
		}

		return false;
	}
	
	/// <summary>
	/// Consults items in slot order and stops at the first that returns true; the same param array
	/// goes to each item asked before that.
	/// </summary>
	public static bool IsItemCare( Item.ItemCareEnum careType , ref float[] param  )
	{
		for( int i = 0; i < m_ItemList.Length; ++i )
		{
			if( m_ItemList[i] )
			{
				Item item = m_ItemList[i].GetComponent(typeof(Item)) as Item;
				if( item )
				{
					if( item.ItemCare(careType , ref param) )
					{
						return true;
					}
				}
			}
		}
		return false;
	}
    public void OnDestroy()
    {
        Active = null ;
    }
}
