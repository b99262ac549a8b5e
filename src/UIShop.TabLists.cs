/*
 * Sizes the shop panel's borders, backgrounds, slider and scroll list to the current screen, then
 * fills the one shared "ScrollList" with rows of skill, facility or equipped-gear items. Each Init
 * method loads an icon-collection prefab into a field and hides it; its child sprites are used
 * only as sources of UVs for row icons. Each Init method also loads a row item prefab and asks
 * CreateItemObject for parents holding up to a computed number of children. Each child is then
 * filled by an Update method from the player's wave level, upgrade levels and the data tables. The
 * Del methods destroy the icon collection and clear the shared list so the next tab can refill it.
 * Screen scaling works from an 800x480 reference, and button colliders are scaled against 640 or
 * 800 pixel heights.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class UIShop : MonoBehaviour
{
	/// <summary>
	/// Stretches the child "BGBlack" sprite to the width of its sibling "BG" and to BG's height
	/// times scale; with BG at 200x100 and scale 1.5 it becomes 200x150.
	/// </summary>
	private void InitSubMenuBlackH(GameObject go, float scale)
	{
		PackedSprite Background = go.transform.FindChild("BGBlack").GetComponent<PackedSprite>();
		PackedSprite Background2 = go.transform.FindChild("BG").GetComponent<PackedSprite>();

		Background.SetSize(Background2.width, Background2.height * scale);
	}
	
	/// <summary>
	/// Lays out the shop panel from Screen.width and Screen.height, and stores the scroll list
	/// width in m_ShopPanleScrollistWidth and the tab-name background in m_TapNameBg as it goes.
	/// </summary>
	private void InitShopPanel()
	{

		//init right border
		EZScreenPlacement BorderRight =m_ShopPanel.transform.FindChild("BorderRight").GetComponent<EZScreenPlacement>();
		// Only the x screen position changes, to GetRightBorder(); y and z keep the values already
		// set on the placement.
		BorderRight.PositionOnScreen(new Vector3(GetRightBorder(), BorderRight.screenPos.y, BorderRight.screenPos.z));
		PackedSprite BorderLeft =m_ShopPanel.transform.FindChild("BorderLeft").GetComponent<PackedSprite>();
		PackedSprite BorderRight2 =m_ShopPanel.transform.FindChild("BorderRight/Body").GetComponent<PackedSprite>();
		PackedSprite BGBelow = m_BGBoard.transform.FindChild("Below").GetComponent<PackedSprite>();
		PackedSprite BGUp = m_BGBoard.transform.FindChild("Up").GetComponent<PackedSprite>();
		
		// Both side border bodies take Screen.height as their first pixel dimension and keep their
		// image height as the second.
		BorderLeft.PixelSize = new Vector2(Screen.height, BorderLeft.ImageSize.y);
		
		BorderRight2.PixelSize = new Vector2(Screen.height, BorderRight2.ImageSize.y);
		// The top and bottom board strips are made 10 pixels wider than the screen.
		BGBelow.PixelSize = new Vector2(Screen.width + 10, BGBelow.ImageSize.y);
		BGUp.PixelSize = new Vector2(Screen.width + 10, BGUp.ImageSize.y);
		
		SimpleSprite BGItem = m_ShopPanel.transform.FindChild("BGItem").GetComponent<SimpleSprite>();
		int BGBigOffset = 110;
		// The list width is the right border minus 110; on a 1136x640 screen the border is 846, so
		// the list is 736 wide while BGItem spans 846x640.
		int shopPanleScrollistWidth = GetRightBorder() - BGBigOffset;
		BGItem.SetPixelDimensions(new Vector2(GetRightBorder(), Screen.height));
		
		UISlider UpButton = m_ShopPanel.transform.FindChild("BorderRight/Slider").GetComponent<UISlider>();
		PackedSprite SliderBG = BorderRight.transform.FindChild("SliderBG").GetComponent<PackedSprite>();
		SliderBG.Start();
		
		int buttonOffset = 130;
		// The slider length is the screen height minus 130 at each end, so 640 gives 380; the
		// slider and its background get the same length.
		int slideW = Screen.height - buttonOffset * 2;
		UpButton.PixelSize = new Vector2(slideW, UpButton.ImageSize.y);
		SliderBG.PixelSize = new Vector2(slideW, SliderBG.ImageSize.y);
		
		//scale
		Transform decorationsTrans = m_ShopPanel.transform.FindChild("Decorations");
		Vector3 decorationsScale = decorationsTrans.localScale;
		// Decorations are scaled uniformly by screen width over 800, so a 1136 wide screen gives
		// 1.42.
		decorationsScale = Vector3.one * (Screen.width/800.0f);
		decorationsTrans.localScale = decorationsScale;
		
		EZScreenPlacement Spilling = m_ShopPanel.transform.FindChild("Decorations/Spilling").GetComponent<EZScreenPlacement>();
		// Each decoration's starting position is cached in its ref field on the first call, so
		// later calls scale from that cached value and not from an already scaled one.
		AdjustPositionForScreenSize(Spilling, ref SpillingInitPos);
		EZScreenPlacement BulletHole1 = m_ShopPanel.transform.FindChild("Decorations/BulletHole1").GetComponent<EZScreenPlacement>();
		AdjustPositionForScreenSize(BulletHole1, ref BulletHole1InitPos);
		EZScreenPlacement BulletHole2 = m_ShopPanel.transform.FindChild("Decorations/BulletHole2").GetComponent<EZScreenPlacement>();
		AdjustPositionForScreenSize(BulletHole2, ref BulletHole2InitPos);
		EZScreenPlacement BulletHole3 = m_ShopPanel.transform.FindChild("Decorations/BulletHole3").GetComponent<EZScreenPlacement>();
		AdjustPositionForScreenSize(BulletHole3, ref BulletHole3InitPos);
		
		UIScrollList uiList = m_ShopPanel.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
		EZScreenPlacement uiListPos = m_ShopPanel.transform.FindChild("ScrollList").GetComponent<EZScreenPlacement>();
		// Integer math gives 90 percent of the height, so 640 gives 576.
		int scaleHeight = Screen.height * 9 / 10;
		int width = shopPanleScrollistWidth;
		uiList.SetViewableAreaPixelDimensions(uiList.renderCamera, width, scaleHeight);
		Vector3 listPos = uiListPos.screenPos;
		// The list is centred at half the right border plus 35; with a border of 846 that is 423 +
		// 35 = 458.
		listPos.x = GetRightBorder()/2 + 35;
		
		// m_connectingTime is added to the list's current y before the list is placed.
		listPos.y += m_connectingTime;
		uiListPos.PositionOnScreen(listPos);
		
		m_ShopPanleScrollistWidth = width;
		
		// The tab-name background is the "BG" sibling under the parent of m_TapNameText.
		m_TapNameBg = m_TapNameText.transform.parent.FindChild("BG").gameObject;
	}
	
	//right border may be over screen width
	public int GetRightBorder()
	{
		// The result is the screen width minus half of (screen height minus 60), less a further 40
		// on screens 800 or fewer pixels wide. For 800x480 that is 800 - 210 - 40 = 550, and for
		// 1136x640 it is 1136 - 290 = 846.
		int slideW = 30;
		int buttonOffset = Screen.height - slideW * 2;
		int rightBorder = Screen.width - buttonOffset / 2;
		if (Screen.width <= 800) 
		{
			rightBorder -= 40;
		}
		return rightBorder;
	}
	
	//skill
	private void InitSkill()
	{
		// Builds the skill rows only while m_skillCollect is null, so repeated calls do nothing
		// until the collection is gone.
		if(m_skillCollect == null)
		{
			m_skillScroll = m_ShopPanel.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
			
	
			GameObject iconPrefab = UnityEngine.Resources.Load("UI/SHOP/Icon_Skills") as GameObject;
			// The instantiated icon collection stays hidden; UpdateSkillButton copies UVs from its
			// children named by each skill's icon and from its "Locked" child.
			m_skillCollect = (GameObject)UnityEngine.Object.Instantiate(iconPrefab);
			m_skillCollect.SetActive(false);
			
			List<string> skillList = DataCache.m_stringSkill;
			
			iconPrefab = UnityEngine.Resources.Load("UI/SHOP/Item_Skill") as GameObject;
			
			int tempContainItemNum = skillList.Count;
			GameObject parent = null;
			List<GameObject> childList = null;
			
			int maxContainItemNum = CountMaxContainItemNum();
			
			// The parent count is a ceiling division: 7 skills with 3 per parent give 2 with
			// remainder 1, so 3 parents.
			int createObjectNum = skillList.Count / maxContainItemNum;	//number of scroll list objects
			
			if (skillList.Count % maxContainItemNum != 0) 
			{
				createObjectNum++;
			}
			int count = 0;
			for(int i = 0; i < createObjectNum; i++)
			{
				// tempContainItemNum starts at the skill count and is passed by ref on each call;
				// childList is reassigned each time, and count keeps indexing skillList across all
				// parents.
				CreateItemObject(ref parent, ref childList, iconPrefab, ref tempContainItemNum, maxContainItemNum, false);
				for(int j = 0; j < childList.Count; j ++)
				{
					UpdateSkillButton(skillList[count],childList[j]);
					
					GameObject button = childList[j].transform.FindChild("Button").gameObject;
					BoxCollider bc = button.GetComponent<BoxCollider>();
					if(bc!=null)
					{
						// update box collider adapt in 5c
						if(Screen.height <= 800)
						{
							bc.size = new Vector3(bc.size.x * 640 / Screen.height, bc.size.y * 640 / Screen.height, bc.size.z);
						}
						else
						{
							bc.size = new Vector3(bc.size.x * 800/Screen.height, bc.size.y*800/Screen.height, bc.size.z);
						}
					}
					count ++;
				}
				m_skillScroll.AddItem(parent);
			}
			
			// Scrolls back to the first item before the items are positioned.
			m_skillScroll.ScrollToItem(0,0);
			m_skillScroll.PositionItems();
		
		
		
			//init skill submenu
			InitSkillSubmenu();
		}
	}
	
	/// <summary>
	/// Destroys the skill icon collection and clears the shared list, fetching the list again so
	/// the clear works from the panel even when m_skillScroll is not set.
	/// </summary>
	private void DelSkill()
	{
		UnityEngine.Object.Destroy(m_skillCollect);
		
		m_skillScroll = m_ShopPanel.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
		if (m_skillScroll)
		{
			m_skillScroll.ClearList(true);
		}
	}
	
	private void UpdateSkillButton(string skillName, GameObject go)
	{
		// Nothing is changed on the row when the data tables hold no info for skillName.
		SkillInfoData skillInfo = DataTables.GetSkillInfo(skillName);
		if(skillInfo != null)
		{
			int unlockNum = skillInfo.m_unlockLevel;
			bool isUnlock = false;
			// isUnlock becomes true when the skill's unlock level is above the current wave level,
			// and that case takes the locked branch below, which disables the button and shows the
			// lock icon. For example, unlock level 5 at wave 4 is locked, while wave 5 is not.
			if (unlockNum > DataCache.CurrentPlayerInfo.GetWaveLevel())
			{
				isUnlock = true;
			}
			
			//0 base  upgrade
			//hero skill  level
			int skillLevel = DataCache.CurrentPlayerInfo.GetSkillLevel(skillInfo.m_type);
			// The lookup is for the next level, so level 3 reads level 4 data; a null result means
			// no further upgrade, and the row shows Max.
			int skillLevelView = skillLevel+1;
			
			SkillData skillData = DataTables.GetSkillData(skillInfo.m_type,skillLevelView);
			
			PackedSprite ICON = go.transform.FindChild("ICON").GetComponent<PackedSprite>();
			PackedSprite buttonIcon = m_skillCollect.transform.FindChild(skillInfo.m_icon).GetComponent<PackedSprite>();
			PackedSprite lockIcon = m_skillCollect.transform.FindChild("Locked").GetComponent<PackedSprite>();
			UIButton skillButton = go.transform.FindChild("Button").GetComponent<UIButton>();
			// The skill name travels on the button as its string parameter.
			skillButton.ButtonStrParam = skillName;
			
			//new add
			SpriteText UnlockText		= go.transform.FindChild("TextUnlock").GetComponent<SpriteText>();
			SpriteText WaveText			= go.transform.FindChild("TextWave").GetComponent<SpriteText>();
			SpriteText lvText 			= go.transform.FindChild("LV_TEXT").GetComponent<SpriteText>();
			SpriteText MaxText			= go.transform.FindChild("Button/MaxText").GetComponent<SpriteText>();
			SpriteText MoneyNumText		= go.transform.FindChild("Button/MoneyNumText").GetComponent<SpriteText>();
			// The cost text and money icon objects are deactivated here whichever branch runs
			// below.
			MoneyNumText.gameObject.SetActive(false);
			SpriteText UpgradeText		= go.transform.FindChild("Button/UpgradeText").GetComponent<SpriteText>();
			PackedSprite Arrow			= go.transform.FindChild("Button/Arrow").GetComponent<PackedSprite>();
			PackedSprite MoneyIcon		= go.transform.FindChild("Button/IconMoney").GetComponent<PackedSprite>();
			MoneyIcon.gameObject.SetActive(false);
		
			
			//upgrade Button alert
			GameObject badge = go.transform.FindChild("Button/Badge").gameObject;
			// The badge shows only when Global.CanAffordUpgradeSkill returns true for this skill.
			badge.SetActive(Global.CanAffordUpgradeSkill(skillName));
			
			
			//text data for skill commmand
			UnlockText.Text 	= DataTables.GetTextDataByID(15, TextDataEnum.INVALID); //not unlock now, wave %n unlock
			lvText.Text 		= DataTables.GetTextDataByID(46, TextDataEnum.INVALID) + skillLevel.ToString(); //level
			MaxText.Text 		= DataTables.GetTextDataByID(7, TextDataEnum.INVALID); //max
			UpgradeText.Text    = DataTables.GetTextDataByID(6, TextDataEnum.INVALID); //upgrade
			WaveText.Text 		= DataTables.GetTextDataByID(42, TextDataEnum.INVALID) + " " + unlockNum;
			UnlockText.Text 	= DataTables.GetTextDataByID(43, TextDataEnum.INVALID);
			
			SpriteText NewText			= go.transform.FindChild("New_Text").GetComponent<SpriteText>();
			NewText.Text = DataTables.GetTextDataByID(44, TextDataEnum.INVALID);
			
			// The New marker is shown only for unlocked skills whose type is in the Gunner's
			// new-skill list; a null list counts as not new.
			List<short> list = DataCache.CurrentPlayerInfo.GetNewSkill(Global.CharIndex.Gunner);
			bool Exits = false;
			if( list != null && list.Contains((short)skillInfo.m_type))
			{
				Exits = true;
			}
			
			
			//update 
			if (!isUnlock)
			{	
				if(skillData != null)
				{
					skillButton.controlIsEnabled = true;
					//upgrade
					MoneyNumText.Text = skillData.m_upgrade_cost.ToString();
					//upgrade
					UpgradeText.SetHideForScroll(false);
					
					MoneyNumText.SetHideForScroll(false);
					
					Arrow.SetHideForScroll(false);
					
					MoneyIcon.SetHideForScroll(false);
					MaxText.SetHideForScroll(true);
				}
				else
				{
					skillButton.controlIsEnabled = true;

					MaxText.SetHideForScroll(false);
					
					UpgradeText.SetHideForScroll(true);
					
					MoneyNumText.SetHideForScroll(true);
					
					MoneyIcon.SetHideForScroll(true);
					
					Arrow.SetHideForScroll(true);
				}
				
				if(Exits)
				{
					NewText.SetHideForScroll(false);	
				}
				else
				{
					NewText.SetHideForScroll(true);
				}
				
				//lv & unlock
				lvText.SetHideForScroll(false);
				UnlockText.SetHideForScroll(true);

				WaveText.SetHideForScroll(true);				
				// The row icon takes the UVs of the icon-collection child named by the skill's
				// m_icon.
				ICON.SetUVs(buttonIcon.GetUVs());
			}
			else
			{
				//button
				skillButton.controlIsEnabled = false;
				skillButton.SetHideForScroll(true);
				
				//upgrade & max &lock
				
				lvText.SetHideForScroll(true);
				
				UpgradeText.SetHideForScroll(true);
				MoneyNumText.SetHideForScroll(true);
				MoneyIcon.SetHideForScroll(true);
				Arrow.SetHideForScroll(true);
				
				MaxText.SetHideForScroll(true);
				
				UnlockText.SetHideForScroll(false);
				WaveText.SetHideForScroll(false);
				
				ICON.SetUVs(lockIcon.GetUVs());
				
				NewText.SetHideForScroll(true);
			}
		}
	}
	
	//faci
	private void InitFacilities()
	{
		// Clears isFacilitiesUnlock first; UpdateFacilitiesButton sets it back to true if any
		// facility row it fills is unlocked.
		isFacilitiesUnlock = false;
		m_facilitiesScroll = m_ShopPanel.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
		
		if(m_facilitiesIconCollect == null)
		{		
			//facilities icon collect---------------------------------------
			GameObject iconPrefab = UnityEngine.Resources.Load("UI/SHOP/Icon_Turrets") as GameObject;
			m_facilitiesIconCollect = (GameObject)UnityEngine.Object.Instantiate(iconPrefab);
			this.m_facilitiesIconCollect.SetActive(false);
		}

		//facilities----------------------------------------
		FacilitiesManager facilitiesManager= m_facilitiesManger.GetComponent<FacilitiesManager>();
		// Start is called directly on the manager, and rows are built only if
		// FacilitiesManager.Active is set afterwards.
		facilitiesManager.Start();
		if (FacilitiesManager.Active != null)
		{
			//init facilities scroll list
			GameObject iconPrefab = UnityEngine.Resources.Load("UI/SHOP/Item_Turret") as GameObject;

			// Exactly three facility rows are planned; with 2 per parent that gives 2 parents.
			int tempContainItemNum = 3;
			GameObject parent = null;
			List<GameObject> childList = null;
			
			int maxContainItemNum = CountMaxContainItemNum();
			
			int createObjectNum = tempContainItemNum / maxContainItemNum;	//number of scroll list objects
			
			if (tempContainItemNum % maxContainItemNum != 0) 
			{
				createObjectNum++;
			}
			int count = 0;
			for (int i = 0; i < createObjectNum; i++) 
			{
				CreateItemObject(ref parent, ref childList, iconPrefab, ref tempContainItemNum, maxContainItemNum, false);
				for (int j = 0; j < childList.Count; j ++) 
				{
					// Facility prefabs are fetched by index starting at 1, and count advances only
					// when a prefab is found.
					GameObject facilitiesButton = FacilitiesManager.Active.GetFacilitiesPerfab(count+1);
					if (facilitiesButton)
					{
						FacilitiesBase fScripte = facilitiesButton.GetComponent<FacilitiesBase>();
						if (fScripte)
						{
							UpdateFacilitiesButton(fScripte, childList[j]);
						}
						
						GameObject button = childList[j].transform.FindChild("Button").gameObject;
						BoxCollider bc = button.GetComponent<BoxCollider>();
						if(bc!=null)
						{
							// update box collider adapt in 5c
							if(Screen.height <= 800)
							{
								bc.size = new Vector3(bc.size.x * 640 / Screen.height, bc.size.y * 640 / Screen.height, bc.size.z);
							}
							else
							{
								bc.size = new Vector3(bc.size.x * 800 / Screen.height, bc.size.y*800/Screen.height, bc.size.z);
							}
						}
						count ++;
					}
				}
				m_facilitiesScroll.AddItem(parent);
			}
			// Here the items are repositioned before scrolling to the first one.
			m_facilitiesScroll.RepositionItems();
			this.m_facilitiesScroll.ScrollToItem(0,0);
		}
		
		// The facilities submenu starts hidden after each build.
		m_facilitiesSubMenu.SetActive(false);
	}
	
	private void DelFacilities()
	{
		// Destroys the facility icon collection and clears the list held in m_facilitiesScroll, if
		// one is set.
		UnityEngine.Object.Destroy(m_facilitiesIconCollect);
		
		if (m_facilitiesScroll)
		{
			m_facilitiesScroll.ClearList(true);
		}
	}
	
	private void CheckFacilitiesUnlock()
	{
		// Checks facility indices 1 to 3, skipping 0, and sets isFacilitiesUnlock at the first
		// whose unlock level is at or below the wave level. It never resets the flag to false.
		// Unlock level 5 at wave 5 counts as unlocked.
		if (FacilitiesManager.Active)
		{
			for (int count = 0; count < 4; count++)
			{
				if (count == 0)
				{
					continue;
				}
				
				GameObject facilitiesButton = FacilitiesManager.Active.GetFacilitiesPerfab(count);
				if (facilitiesButton)
				{
					FacilitiesBase fScripte = facilitiesButton.GetComponent<FacilitiesBase>();
					if (fScripte)
					{
						int unlockNum = fScripte.unlockLevel;
						int currentWaveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel();
						if (currentWaveLevel >= unlockNum)
						{
							isFacilitiesUnlock = true;
							break;
						}
					}
				}
			}
		}
	}
	
	private void UpdateFacilitiesButton(FacilitiesBase Scripte, GameObject facilitiesButton)
	{
		// Returns without changes when either argument is null.
		if (Scripte == null || facilitiesButton == null)
		{
			return;			
		}
		
		//parameters initialize
		bool isLocked = true;
		int currentWaveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel();
		int fType = (int)Scripte.m_type;
		if (currentWaveLevel >= Scripte.unlockLevel)
		{
			isLocked = false;
		}
		
		UIButton button = facilitiesButton.transform.FindChild("Button").GetComponent<UIButton>();
		// The facility type is stored on the button so the int overload of this method can find
		// the row again.
		button.ButtonParam = fType;

		PackedSprite Icon = facilitiesButton.transform.FindChild("ICON").GetComponent<PackedSprite>();
		PackedSprite MoneyIcon = facilitiesButton.transform.FindChild("Button/IconMoney").GetComponent<PackedSprite>();
		MoneyIcon.gameObject.SetActive(false);

		PackedSprite Arrow = facilitiesButton.transform.FindChild("Button/Arrow").GetComponent<PackedSprite>();
		SpriteText lvText = facilitiesButton.transform.FindChild("LV_TEXT").GetComponent<SpriteText>();
		SpriteText MaxText = facilitiesButton.transform.FindChild("Button/MaxText").GetComponent<SpriteText>();
		SpriteText UpgradeText = facilitiesButton.transform.FindChild("Button/UpgradeText").GetComponent<SpriteText>(); 
		SpriteText MoneyNumText = facilitiesButton.transform.FindChild("Button/MoneyNumText").GetComponent<SpriteText>();
		MoneyNumText.gameObject.SetActive(false);
		SpriteText WaveText = facilitiesButton.transform.FindChild("TextWave").GetComponent<SpriteText>();
		SpriteText UnlockText = facilitiesButton.transform.FindChild("TextUnlock").GetComponent<SpriteText>();

		SpriteText NewText	= facilitiesButton.transform.FindChild("New_Text").GetComponent<SpriteText>();
		NewText.Text	= DataTables.GetTextDataByID(44, TextDataEnum.INVALID); 
		
		//text data
		WaveText.Text = DataTables.GetTextDataByID(42, TextDataEnum.INVALID) + " " + Scripte.unlockLevel;
		UnlockText.Text = DataTables.GetTextDataByID(43, TextDataEnum.INVALID);
		
		//upgrade alert
		GameObject Badge = facilitiesButton.transform.FindChild("Button/Badge").gameObject;
		// The badge shows only when Global.CanAffordUpgradeFacility returns true for this type.
		Badge.SetActive(Global.CanAffordUpgradeFacility(fType));
		
		List<short> list = DataCache.CurrentPlayerInfo.GetNewFacilities(Global.CharIndex.Gunner);
		bool Exits = false;
		if( list != null && list.Contains((short)(int)Scripte.m_type))
		{
			Exits = true;
		}
		
		// Locked rows have the button drawn at half alpha and hidden, the "Unlock" sprite as their
		// icon, and level, cost, upgrade and max texts kept hidden.
		if (isLocked)
		{
			//button
			Color tempColor = button.Color;
			tempColor.a = 0.5f;
			button.SetColor(tempColor);
			
			//icon
			Icon.SetUVs(m_facilitiesIconCollect.transform.FindChild("Unlock").GetComponent<PackedSprite>().GetUVs());
			
			//lvText & moneyIcon & moneyNum
			lvText.IsNeedAlwayHide = true;
			lvText.Hide(true);
						
			MoneyNumText.IsNeedAlwayHide = true;
			MoneyNumText.Hide(true);
			
			UpgradeText.IsNeedAlwayHide = true;
			UpgradeText.Hide(true);
			
			MaxText.IsNeedAlwayHide = true;
			MaxText.Hide(true);
			
			MoneyIcon.IsNeedAlwayHide = true;
			MoneyIcon.Hide(true);
			
			button.SetHideForScroll(true);
			UnlockText.SetHideForScroll(false);
			NewText.SetHideForScroll(true);
			Arrow.SetHideForScroll(true);
		}
		else //unlock
		{
			if(Exits)
			{
				NewText.SetHideForScroll(false);
			}
			else
			{
				NewText.SetHideForScroll(true);
			}

			// Any unlocked facility row marks the facilities tab as unlocked.
			isFacilitiesUnlock = true;
			
			//Icon
			Icon.SetUVs(m_facilitiesIconCollect.transform.FindChild(Scripte.iconName).GetComponent<PackedSprite>().GetUVs());
			
			WaveText.IsNeedAlwayHide = true;
			WaveText.Hide(true);
			
			UnlockText.SetHideForScroll(true);
			button.SetHideForScroll(false);
			Arrow.SetHideForScroll(false);
		}
		
		int fLevel = DataCache.CurrentPlayerInfo.GetFacilitiesLevel(fType);
		FacilitiesData data = DataTables.GetFacilitiesData(fType, fLevel);
		// data is the current level and dataNext is the level after it, so level 2 shows level 3's
		// upgrade cost. With no next level the row shows Max, and when data is null these toggles
		// are skipped.
		FacilitiesData dataNext = DataTables.GetFacilitiesData(fType, fLevel+1);
		
		//text data for command
		lvText.Text 	 = DataTables.GetTextDataByID(46, TextDataEnum.INVALID) + fLevel.ToString(); //level
		MaxText.Text 	 = DataTables.GetTextDataByID(7, TextDataEnum.INVALID); //max
		UpgradeText.Text = DataTables.GetTextDataByID(6, TextDataEnum.INVALID); //upgrade

		if (data != null)
		{
			if (dataNext != null)
			{
				MoneyNumText.Text = dataNext.m_upgradeCost.ToString();

				MaxText.IsNeedAlwayHide = true;
				MaxText.Hide(true);
			}
			else
			{
				UpgradeText.IsNeedAlwayHide = true;
				UpgradeText.Hide(true);
				
				MoneyNumText.IsNeedAlwayHide = true;
				MoneyNumText.Hide(true);
				
				MoneyIcon.IsNeedAlwayHide = true;
				MoneyIcon.Hide(true);
				MaxText.SetHideForScroll(false);
				
				Arrow.SetHideForScroll(true);
			}
		}
	}

	/// <summary>
	/// Refreshes the level, cost and max state of the row whose child named "Button" carries this
	/// type as ButtonParam, checking every scroll item. If an item has more than one match, the
	/// last one found is used.
	/// </summary>
	private void UpdateFacilitiesButton(int type)
	{
		for (int i = 0; i < m_facilitiesScroll.Count; i ++)
		{
			IUIListObject item = m_facilitiesScroll.GetItem(i);
			if (item != null)
			{
				UIButton button = null;
				foreach (UIButton b in item.gameObject.GetComponentsInChildren<UIButton>(true))
				{
					if (b.name == "Button" && b.ButtonParam == type)
					{
						button = b;
					}
				}
				// The row root is the matched button's parent; without a match it falls back to
				// the item itself, and the block below is skipped.
				GameObject Unlock = button != null ? button.transform.parent.gameObject : item.gameObject;
				if (button != null && button.ButtonParam == type)
				{
					PackedSprite moneyIcon = Unlock.transform.FindChild("Button/IconMoney").GetComponent<PackedSprite>();
					EZScreenPlacement MoneyPosition = moneyIcon.GetComponent<EZScreenPlacement>();
					SpriteText lvText = Unlock.transform.FindChild("LV_TEXT").GetComponent<SpriteText>();
					SpriteText MaxText = Unlock.transform.FindChild("Button/MaxText").GetComponent<SpriteText>(); 
					SpriteText UpGradeText = Unlock.transform.FindChild("Button/UpgradeText").GetComponent<SpriteText>(); 
					SpriteText MoneyText = Unlock.transform.FindChild("Button/MoneyNumText").GetComponent<SpriteText>();

					//more information
					int fLevel = DataCache.CurrentPlayerInfo.GetFacilitiesLevel(type);
					FacilitiesData data = DataTables.GetFacilitiesData(type, fLevel);
					FacilitiesData dataNext = DataTables.GetFacilitiesData(type, fLevel+1);
					lvText.Text = DataTables.GetTextDataByID(46, TextDataEnum.INVALID) + fLevel.ToString();
					if (data != null)
					{
						if (dataNext != null)
						{
							MoneyText.Text = dataNext.m_upgradeCost.ToString();
							
							//money Icon
							int width = (int)MoneyText.GetScreenWidth(MoneyText.Text);
							// The money icon is shifted left by half the cost text's screen width,
							// so a 60 pixel wide cost moves it to -30.
							MoneyPosition.PositionOnScreen(-width/2, 0, 0);
							MaxText.IsNeedAlwayHide = true;
							MaxText.Hide(true);
						}
						else 
						{		
							UpGradeText.IsNeedAlwayHide = true;
							UpGradeText.Hide(true);
							
							MoneyText.IsNeedAlwayHide = true;
							MoneyText.Hide(true);
							
							moneyIcon.IsNeedAlwayHide = true;
							moneyIcon.Hide(true);
							
							MaxText.IsNeedAlwayHide = false;
							MaxText.Hide(false);
						}
					}
				}
				// Items are repositioned once for each non-null item visited.
				m_facilitiesScroll.RepositionItems();
			}
		}
	}
	
	//weapon panel
	private void InitWeaponPanel()
	{
		string weaponKey = DataCache.CurrentPlayerInfo.GetCurrentWeapon(SelectCharacterType);
		// Weapon_A is selected when no current weapon is set or its key contains "_A_"; any other
		// key selects Weapon_B.
		if(weaponKey == null || weaponKey.Contains("_A_"))
		{
			m_SelectEquipType = SelectEquipType.Weapon_A;
		}
		else
		{
			m_SelectEquipType = SelectEquipType.Weapon_B;
		}
		
		GameObject iconPrefab = null;
		
		// Both icon collections are built once; the Explode character gets the exploder sets and
		// every other character the gunner sets.
		if(m_weaponCollect == null)
		{	
			if(SelectCharacterType == Global.CharIndex.Explode)
			{
				iconPrefab = UnityEngine.Resources.Load("UI/SHOP/Icon_ExploderWeapon") as GameObject;
				m_weaponCollect = (GameObject)UnityEngine.Object.Instantiate(iconPrefab);
			}
			else
			{
				iconPrefab = UnityEngine.Resources.Load("UI/SHOP/Icon_GunerWeapon") as GameObject;
				m_weaponCollect = (GameObject)UnityEngine.Object.Instantiate(iconPrefab);
			}			
		}
		
		
		if(m_outfitsCollect == null)
		{	
			if(SelectCharacterType == Global.CharIndex.Explode)
			{
				iconPrefab = UnityEngine.Resources.Load("UI/SHOP/Icon_ExploderOutfits") as GameObject;
				m_outfitsCollect = (GameObject)UnityEngine.Object.Instantiate(iconPrefab);
			}
			else
			{
				iconPrefab = UnityEngine.Resources.Load("UI/SHOP/Icon_GunnerOutfits") as GameObject;
				m_outfitsCollect = (GameObject)UnityEngine.Object.Instantiate(iconPrefab);
			}	
		}

		// init equipment list
		m_weaponScroll = m_ShopPanel.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
		// Unlike skills, the equipment list is cleared and rebuilt on every call.
		m_weaponScroll.ClearList(true);
		iconPrefab = UnityEngine.Resources.Load("UI/SHOP/Item_Equipped") as GameObject;

		List<string> equippedGears = Global.GetEquippedGears(SelectCharacterType);
		
		int tempContainItemNum = equippedGears.Count;
		GameObject parent = null;
		List<GameObject> childList = null;
		
		// Equipment rows use their own per-parent capacity, and CreateItemObject is called with
		// true.
		int maxContainItemNum = CountEquipmentMaxContainItemNum();
		
		int createObjectNum = equippedGears.Count / maxContainItemNum;	//number of scroll list objects
		
		if (equippedGears.Count % maxContainItemNum != 0) 
		{
			createObjectNum++;
		}
		
		int count = 0;
		for (int i = 0; i < createObjectNum; i++) 
		{
			CreateItemObject(ref parent, ref childList, iconPrefab, ref tempContainItemNum, maxContainItemNum, true);
			for (int j = 0; j < childList.Count; j ++) 
			{
				string xKey = equippedGears[count];
				
				UIButton checkButton = childList[j].transform.FindChild("Button").GetComponent<UIButton>();
				// The button's string parameter holds the gear's equip type as its integer value
				// in text.
				checkButton.ButtonStrParam = ((int)Global.GetEquipTypeWithName(xKey)).ToString();
				UpdateEquipmentButton(childList[j], xKey, true);
				
				count ++;
			}
			m_weaponScroll.AddItem(parent);
		}
		
		m_weaponCollect.SetActive(false);
		m_weaponScroll.ScrollToItem(0,0);
		m_weaponScroll.PositionItems();
		
		//init submenu
		if(m_equipmentPreveiwSubmenu)
		{
			m_equipmentPreveiwSubmenu.SetActive(false);
		}
	}
	
	private void AdjustPositionForScreenSize(EZScreenPlacement sp, ref Vector3 originalPos)
	{
		// A zero vector counts as not yet cached, so the placement's current screen position is
		// stored on the first call.
		if (originalPos == default(Vector3))
		{
			originalPos = sp.screenPos;
		}
		// x scales by width over 800 and y by height over 480, both truncated to int, and z is
		// unchanged; a cached (400, 240, 0) on 1136x640 becomes (568, 320, 0).
		sp.PositionOnScreen((int)(Screen.width * originalPos.x / 800), (int)(Screen.height*originalPos.y / 480), originalPos.z);
	}
}
