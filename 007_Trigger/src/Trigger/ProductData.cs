/*
 * Static catalogue lookups: which items belong to each product type, each item's name string, item
 * and exclusive sprites, and display names for exclusive image codes. Sprite lookups read
 * inspector lists through one scene instance set in Awake, so GetSpriteByProduct returns null
 * until that instance exists. Quiz progress is kept in PlayerPrefs under keys built from enum
 * names: whether a type's quiz was taken, which sides were chosen for it, and the side chosen
 * last.
 */
using System.Collections.Generic;
using Trigger.Service;
using UnityEngine;

namespace Trigger
{
    public class ProductData : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; later copies destroy themselves, so the static sprite lookups
        /// read the first instance's lists.
        /// </summary>
        private static ProductData _instance;

        /// <summary>
        /// Pairs one item with its sprite; GetSpriteByProduct returns the first matching entry.
        /// </summary>
        [System.Serializable]
        public class ItemSprite
        {
            public ProductItem productItem;
            public Sprite sprite;
        }

        /// <summary>
        /// Exclusive artwork for one product type and side, with a separate sprite returned when
        /// download is requested.
        /// </summary>
        [System.Serializable]
        public class ItemSpriteSide
        {
            public ProductType type;
            public QuizService.Side side;
            public Sprite sprite;
            public Sprite downloadSprite;
        }

        [SerializeField] private List<ItemSprite> _itemCerealSprites;
        [SerializeField] private List<ItemSprite> _itemChexMixSprites;
        [SerializeField] private List<ItemSprite> _itemGogurtSprites;
        [SerializeField] private List<ItemSpriteSide> _exclusiveSprites;

        /// <summary>
        /// List order matters: Product pairs its buttons with these items by index.
        /// </summary>
        private static Dictionary<ProductType, List<ProductItem>> _productList;

        /// <summary>
        /// A static constructor runs before any static member is first used, so the catalogue is
        /// filled even before any Awake runs.
        /// </summary>
        static ProductData()
        {
            _instance = null;
            _productList = new Dictionary<ProductType, List<ProductItem>>()
            {
                {
                    ProductType.CEREAL, new List<ProductItem>()
                    {
                        ProductItem.CEREAL_01, ProductItem.CEREAL_02, ProductItem.CEREAL_03, ProductItem.CEREAL_04,
                        ProductItem.CEREAL_05, ProductItem.CEREAL_06
                    }
                },
                {
                    ProductType.CHEX_MIX, new List<ProductItem>()
                    {
                        ProductItem.CHEXMIX_01, ProductItem.CHEXMIX_02, ProductItem.CHEXMIX_03
                    }
                },
                {
                    ProductType.GOGURT, new List<ProductItem>()
                    {
                        ProductItem.GOGURT_01, ProductItem.GOGURT_02, ProductItem.GOGURT_03, ProductItem.GOGURT_04,
                        ProductItem.GOGURT_05,
                        ProductItem.GOGURT_06, ProductItem.GOGURT_07, ProductItem.GOGURT_08, ProductItem.GOGURT_09,
                        ProductItem.GOGURT_10
                    }
                },
            };
        }

        /// <summary>
        /// Reverse of the catalogue and must list the same items; any item not named in the switch
        /// yields NONE.
        /// </summary>
        public static ProductType GetProductTypeFromItemType(ProductItem itemType)
        {
            switch (itemType)
            {
                case ProductItem.CEREAL_01:
                case ProductItem.CEREAL_02:
                case ProductItem.CEREAL_03:
                case ProductItem.CEREAL_04:
                case ProductItem.CEREAL_05:
                case ProductItem.CEREAL_06:
                    return ProductType.CEREAL;
                case ProductItem.CHEXMIX_01:
                case ProductItem.CHEXMIX_02:
                case ProductItem.CHEXMIX_03:
                    return ProductType.CHEX_MIX;
                case ProductItem.GOGURT_01:
                case ProductItem.GOGURT_02:
                case ProductItem.GOGURT_03:
                case ProductItem.GOGURT_04:
                case ProductItem.GOGURT_05:
                case ProductItem.GOGURT_06:
                case ProductItem.GOGURT_07:
                case ProductItem.GOGURT_08:
                case ProductItem.GOGURT_09:
                case ProductItem.GOGURT_10:
                    return ProductType.GOGURT;
            }

            return ProductType.NONE;
        }

        /// <summary>
        /// Returns the dictionary's own list, so a caller that changes it changes the catalogue; a
        /// type with no entry, such as NONE, returns null.
        /// </summary>
        public static List<ProductItem> GetItemsByProduct(ProductType type)
        {
            if (!_productList.ContainsKey(type))
            {
                return null;
            }

            return _productList[type];
        }

        /// <summary>
        /// Gives the snake_case strings ProductViewPanel sends with its Product_LargeImage event;
        /// unknown items give an empty string. The strings are not unique: GOGURT_03, GOGURT_06 and
        /// GOGURT_07 share one, so a name cannot be mapped back to a single item.
        /// </summary>
        public static string GetNameOfItem(ProductItem itemType)
        {
            switch (itemType)
            {
                case ProductItem.CEREAL_01:
                    return "honey_nut_cheerios";
                case ProductItem.CEREAL_02:
                    return "cheerios";
                case ProductItem.CEREAL_03:
                    return "cinnamon_toast_crunch";
                case ProductItem.CEREAL_04:
                    return "cookie_crisp";
                case ProductItem.CEREAL_05:
                    return "reeses_puffs";
                case ProductItem.CEREAL_06:
                    return "cocoa_puffs";
                case ProductItem.CHEXMIX_01:
                    return "chexmix_traditional";
                case ProductItem.CHEXMIX_02:
                    return "chexmix_bold";
                case ProductItem.CHEXMIX_03:
                    return "chexmix_cheddar";
                case ProductItem.GOGURT_01:
                    return "gogurt_cottoncandy_melonberry";
                case ProductItem.GOGURT_02:
                    return "gogurt_strawberrybanana_watermelon";
                case ProductItem.GOGURT_03:
                    return "gogurt_berry_strawberry";
                case ProductItem.GOGURT_04:
                    return "gogurt_raspberry_strawberrybanana";
                case ProductItem.GOGURT_05:
                    return "gogurt_strawberry_mixedberry";
                case ProductItem.GOGURT_06:
                    return "gogurt_berry_strawberry";
                case ProductItem.GOGURT_07:
                    return "gogurt_berry_strawberry";
                case ProductItem.GOGURT_08:
                    return "gogurt_cottoncandy_strawberrycandy";
                case ProductItem.GOGURT_09:
                    return "gogurt_punch_strawberrywatermelon";
                case ProductItem.GOGURT_10:
                    return "gogurt_cottoncandy_strawberrybanana";
            }

            return string.Empty;
        }

        /// <summary>
        /// Picks a sprite list by product type, then returns the first entry for the item; the
        /// result is null with no instance, with a type that has no list such as NONE, or when the
        /// item is absent from that type's list.
        /// </summary>
        public static Sprite GetSpriteByProduct(ProductItem itemType, ProductType productType)
        {
            if (_instance == null) return null;

            List<ItemSprite> itemList = null;
            if (productType == ProductType.CEREAL)
                itemList = _instance._itemCerealSprites;
            else if (productType == ProductType.CHEX_MIX)
                itemList = _instance._itemChexMixSprites;
            else if (productType == ProductType.GOGURT) itemList = _instance._itemGogurtSprites;

            if (itemList != null)
                for (var i = 0; i < itemList.Count; ++i)
                {
                    var check = itemList[i];
                    if (check.productItem == itemType)
                        return check.sprite;
                }

            return null;
        }

        /// <summary>
        /// Linear search for the first entry matching both type and side; download picks
        /// downloadSprite instead of sprite, and no match gives null.
        /// </summary>
        public static Sprite GetExclusiveSprite(ProductType type, QuizService.Side side, bool download = false)
        {
            for (var i = 0; i < _instance._exclusiveSprites.Count; ++i)
            {
                var check = _instance._exclusiveSprites[i];
                if (check.type == type && check.side == side)
                {
                    return download ? check.downloadSprite : check.sprite;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps image codes to display names; any other string, including null, gives an empty
        /// string.
        /// </summary>
        public static string GetExclusiveImageName(string img)
        {
            switch (img)
            {
                case "EP8-349051":
                    return "FirstOrderStormTrooper";
                case "EP8-349052":
                    return "RedPraetorianGuard";
                case "EP8-349053":
                    return "Chewbacca";
                case "EP8-349054":
                    return "BB-8";
                case "EP8-349055":
                    return "R2-D2";
                case "EP8-349060":
                    return "CaptainPhasma";
            }

            return string.Empty;
        }

        public static bool HasQuizBeenTaken(ProductType type)
        {
            // Key is "QuizTaken_" plus the enum name, e.g. QuizTaken_CEREAL; a missing key reads
            // as 0, so an untaken quiz reports false.
            return PlayerPrefs.GetInt("QuizTaken_" + type, 0) == 1;
        }

        public static void SetQuizBeenTaken(ProductType type)
        {
            PlayerPrefs.SetInt("QuizTaken_" + type, 1);
            // Saved immediately so the flag is on disk even if the app closes right after.
            PlayerPrefs.Save();
        }

        public static bool IsSideChosenForSection(ProductType type, QuizService.Side side)
        {
            // Key example: type CEREAL with side LIGHT reads CEREAL_LIGHT_Chosen. Each side has
            // its own flag, so both can be set, and this record is separate from the last-chosen
            // one.
            return PlayerPrefs.GetInt(type + "_" + side + "_Chosen", 0) == 1;
        }

        public static void SetSideChosenForSection(ProductType type, QuizService.Side side)
        {
            PlayerPrefs.SetInt(type + "_" + side + "_Chosen", 1);
            PlayerPrefs.Save();
        }

        public static bool IsLastSideChosenForSection(ProductType type, QuizService.Side side)
        {
            // With no record the default is NEUTRAL's name, so before any choice only NEUTRAL
            // matches.
            var lastSideName = PlayerPrefs.GetString(type + "_SideChosenLast", QuizService.Side.NEUTRAL.ToString());
            // Enum.Parse throws if the stored string is not a Side name.
            var lastSide =
                (QuizService.Side) System.Enum.Parse(typeof(QuizService.Side), lastSideName);

            return lastSide == side;
        }

        public static void SetLastSideChosenForSection(ProductType type, QuizService.Side side)
        {
            // Overwrites the single last-side record for the type, e.g. key CEREAL_SideChosenLast
            // holding DARK.
            PlayerPrefs.SetString(type + "_SideChosenLast", side.ToString());
            PlayerPrefs.Save();
        }

        private void Awake()
        {
            // A duplicate destroys its whole GameObject, not only this component.
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
        }
    }
}
