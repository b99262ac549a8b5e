/*
 * A static store catalogue that builds product ids and maps them back to amounts, prices, titles
 * and icon names. An id is the prefix, a dot, a category name and an index. Every lookup recovers
 * the category by searching the id for gem, gold, energy and package in that order, then parses
 * the digits after the name as an index into that category's arrays. Prices start from the arrays
 * below and keep those values until a Set method overwrites them from comma-separated text.
 */
using UnityEngine;

public class PurchaseManager
{
    public static string ProductIdPrefix = "com.363.theexpendables";
    #region Product Id
    /// <summary>
    /// Category names are matched as substrings, so a name must not appear inside another name or
    /// the prefix, or the lookups would choose the wrong category.
    /// </summary>
    public static string Gem = "gem";
    public static string Coin = "gold";
    public static string Energy = "energy";
    public static string Package = "package";

    /// <summary>
    /// Amount for each gem index; index i pairs with GemPrice[i] and with the icon Hard_ followed
    /// by i+1.
    /// </summary>
    public static int[] GemNumber = new int[8] { 120, 330, 768, 1127, 1498, 3936, 7320, 15000 };

    public static int[] CoinNumber = new int[1] { 100000 };

    public static int[] EnergyNumber = new int[1] { 50 };

    /// <summary>
    /// One row of eight values per package index, alongside the two entries of PackagePrice.
    /// </summary>
    public static int[,] PackageContent = new int[2, 8] {   {207,54,58,56,100,0,2,1},

                                                            {207,222,224,223,122,30,32,31}
                                                        };
    #endregion
    #region Product Price
    public static float[] GemPrice = new float[8] { 12.0f, 30.0f, 68.0f, 98.0f, 128.0f
                                                        , 328.0f, 600.0f, 1200.0f };

    public static float[] CoinPrice = new float[1] { 1.0f };

    public static float[] EnergyPrice = new float[1] { 1.0f };

    public static float[] PackagePrice = new float[2] { 6.0f, 12.0f };

    /// <summary>
    /// Fills GemPrice in order from the text. Empty entries are dropped first, so "12,,30" sets
    /// slots 0 and 1. Extra entries are ignored, slots without an entry keep their value, and an
    /// entry that fails to parse sets its slot to 0.
    /// </summary>
    public static void SetGemPrice(string val)
    {
        string[] GemPriceStr = val.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < GemPrice.Length; ++i)
        {
            if (i < GemPriceStr.Length)
            {
                float.TryParse(GemPriceStr[i].Trim(), out GemPrice[i]);
            }
        }
    }

    /// <summary>
    /// Same rules as SetGemPrice, over the single slot of CoinPrice.
    /// </summary>
    public static void SetCoinPrice(string val)
    {
        string[] CoinPriceStr = val.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < CoinPrice.Length; ++i)
        {
            if (i < CoinPriceStr.Length)
            {
                float.TryParse(CoinPriceStr[i].Trim(), out CoinPrice[i]);
            }
        }
    }

    /// <summary>
    /// Same rules as SetGemPrice; only the first entry is used.
    /// </summary>
    public static void SetEnergyPrice(string val)
    {
        string[] EnergyPriceStr = val.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < EnergyPrice.Length; ++i)
        {
            if (i < EnergyPriceStr.Length)
            {
                float.TryParse(EnergyPriceStr[i].Trim(), out EnergyPrice[i]);
            }
        }
    }

    /// <summary>
    /// Same rules as SetGemPrice; the first two entries become the two package prices.
    /// </summary>
    public static void SetPackagePrice(string val)
    {
        string[] PackagePriceStr = val.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < PackagePrice.Length; ++i)
        {
            if (i < PackagePriceStr.Length)
            {
                float.TryParse(PackagePriceStr[i].Trim(), out PackagePrice[i]);
            }
        }
    }
    #endregion
    /// <summary>
    /// GetGemProductId(2) yields the prefix followed by ".gem2", which the lookups below parse back
    /// to index 2.
    /// </summary>
    public static string GetGemProductId(int i)
    {
        return ProductIdPrefix + "." + Gem + i;
    }

    public static string GetCoinProductId(int i)
    {
        return ProductIdPrefix + "." + Coin + i;
    }

    public static string GetEnergyProductId(int i)
    {
        return ProductIdPrefix + "." + Energy + i;
    }

    public static string GetPackageProductId(int i)
    {
        return ProductIdPrefix + "." + Package + i;
    }

    /// <summary>
    /// Parses the digits after the category name, so an id ending in "gem2" returns GemNumber[2],
    /// which is 768. Package ids match none of the three branches and return 0.
    /// </summary>
    public static int GetNumByProductId(string productId)
    {
        if (productId.Contains(Gem))
        {
            return GemNumber[int.Parse(productId.Substring(productId.IndexOf(Gem) + Gem.Length))];
        }
        else if (productId.Contains(Coin))
        {
            return CoinNumber[int.Parse(productId.Substring(productId.IndexOf(Coin) + Coin.Length))];
        }
        else if (productId.Contains(Energy))
        {
            return EnergyNumber[int.Parse(productId.Substring(productId.IndexOf(Energy) + Energy.Length))];
        }
        return 0;
    }

    /// <summary>
    /// Uses the same parsing as GetNumByProductId but also covers packages; the gem2 id gives 68.
    /// </summary>
    public static float GetPriceByProductId(string productId)
    {
        if (productId.Contains(Gem))
        {
            return GemPrice[int.Parse(productId.Substring(productId.IndexOf(Gem) + Gem.Length))];
        }
        else if (productId.Contains(Coin))
        {
            return CoinPrice[int.Parse(productId.Substring(productId.IndexOf(Coin) + Coin.Length))];
        }
        else if (productId.Contains(Energy))
        {
            return EnergyPrice[int.Parse(productId.Substring(productId.IndexOf(Energy) + Energy.Length))];
        }
        else if (productId.Contains(Package))
        {
            return PackagePrice[int.Parse(productId.Substring(productId.IndexOf(Package) + Package.Length))];
        }
        return 0f;
    }

    /// <summary>
    /// Maps a shop button to a price by its offset from the first member of its range, so HARD_1
    /// reads GemPrice[0]. Buttons outside every range give 0.
    /// </summary>
    public static float GetPrice(UIShop.BankButtonType type)
    {
        if (type >= UIShop.BankButtonType.HARD_1 && type <= UIShop.BankButtonType.HARD_8)
        {
            return GemPrice[type - UIShop.BankButtonType.HARD_1];
        }
        else if (type >= UIShop.BankButtonType.SOFT_1 && type <= UIShop.BankButtonType.SOFT_6)
        {
            return CoinPrice[type - UIShop.BankButtonType.SOFT_1];
        }
        else if (type >= UIShop.BankButtonType.ENERGY_1 && type <= UIShop.BankButtonType.ENERGY_1)
        {
            return EnergyPrice[type - UIShop.BankButtonType.ENERGY_1];
        }
        else if (type >= UIShop.BankButtonType.PACKAGE_1 && type <= UIShop.BankButtonType.PACKAGE_2)
        {
            return PackagePrice[type - UIShop.BankButtonType.PACKAGE_1];
        }
        return 0f;
    }

    /// <summary>
    /// A title joins the amount with a localized text from DataTables. Package titles instead
    /// format that text with the package price and need an exact match with index 0 or 1; otherwise
    /// an empty string is returned.
    /// </summary>
    public static string GetTitleByProductId(string productId)
    {
        if (productId.Contains(Gem))
        {
            return GetNumByProductId(productId).ToString() + DataTables.GetTextDataByID(199);
        }
        else if (productId.Contains(Coin))
        {
            return GetNumByProductId(productId).ToString() + DataTables.GetTextDataByID(59);
        }
        else if (productId.Contains(Energy))
        {
            return GetNumByProductId(productId).ToString() + DataTables.GetTextDataByID(951);
        }
        else if (productId.Contains(Package))
        {
            if (productId.Equals(GetPackageProductId(0)))
            {
                return string.Format(DataTables.GetTextDataByID(963), PackagePrice[0]);
            }
            else if (productId.Equals(GetPackageProductId(1)))
            {
                return string.Format(DataTables.GetTextDataByID(964), PackagePrice[1]);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Icon names are one-based, so gem index 2 gives "Hard_3"; every energy id shares the single
    /// "Energy" icon.
    /// </summary>
    public static string GetIconNameByProductId(string productId)
    {
        if (productId.Contains(Gem))
        {
            return "Hard_" + (int.Parse(productId.Substring(productId.IndexOf(Gem) + Gem.Length)) + 1);
        }
        else if (productId.Contains(Coin))
        {
            return "Soft_" + (int.Parse(productId.Substring(productId.IndexOf(Coin) + Coin.Length)) + 1);
        }
        else if (productId.Contains(Energy))
        {
            return "Energy";
        }
        else if (productId.Contains(Package))
        {
            return "Package_" + (int.Parse(productId.Substring(productId.IndexOf(Package) + Package.Length)) + 1);
        }
        return string.Empty;
    }

    #region Common Function
    public static void LoadStore()
    {
    }

    public static bool CanPurchase()
    {
        return false;
    }

    public static bool BuyProduct(string productId)
    {
        return false;
    }
    #endregion
}
