/*
 * Offers a one-tap coin pack when the player lacks coins for a given cost. OnEnter makes sure
 * Controller.shop exists: it builds and saves the default six-pack catalogue when nothing is
 * saved, and loads the saved one otherwise. Show then picks a pack from the shortfall and stores
 * its position in indexBuy. Btn buys that same pack, and End routes a completed purchase to the
 * receipt logic and a failure or cancel back to nameBlock.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using ru.galnenex.narde;
using ru.galnenex.logic;

namespace ru.galnenex.narde
{
    public class AppShopFastBuy : MenuLogicBase
    {

        /// <summary>
        /// Logic to return to; OnEnter takes it from args[1] or resets it to "appshopready".
        /// </summary>
        private string nameBlock = "appshopready";
        /// <summary>
        /// Position in Controller.shop chosen by Show and read again by the buy button, so both
        /// refer to the same pack.
        /// </summary>
        private int indexBuy;

        public override void OnEnter(params object[] args)
        {
            Debug.Log(Controller.Active.GetType());
            // The shop is built before Show runs, because Show indexes into it.
            if (Controller.shop == null)
            {
                Controller.shop = new ItemCollection();
                if (PlayerPrefs.GetString("save_shop_items", "-1") == "-1")
                {
                    Controller.shop.Add(new ItemModel("ru.galnenex.narde.10000coins", string.Empty, ProductType.Consumable, ItemModel.ShopTypes.@global, false, 10000, 0, 2f, ItemModel.PurchaseTypes.coins));
                    Controller.shop.Add(new ItemModel("ru.galnenex.narde.30000coins", string.Empty, ProductType.Consumable, ItemModel.ShopTypes.@global, false, 30000, 19, 5f, ItemModel.PurchaseTypes.coins));
                    Controller.shop.Add(new ItemModel("ru.galnenex.narde.70000coins", string.Empty, ProductType.Consumable, ItemModel.ShopTypes.@global, false, 70000, 30, 10f, ItemModel.PurchaseTypes.coins));
                    Controller.shop.Add(new ItemModel("ru.galnenex.narde.160000coins", string.Empty, ProductType.Consumable, ItemModel.ShopTypes.@global, false, 160000, 41, 20f, ItemModel.PurchaseTypes.coins));
                    Controller.shop.Add(new ItemModel("ru.galnenex.narde.450000coins", string.Empty, ProductType.Consumable, ItemModel.ShopTypes.@global, false, 450000, 46, 50f, ItemModel.PurchaseTypes.coins));
                    Controller.shop.Add(new ItemModel("ru.galnenex.narde.1000000coins", string.Empty, ProductType.Consumable, ItemModel.ShopTypes.@global, false, 1000000, 112, 100f, ItemModel.PurchaseTypes.coins));
                    Controller.shop.SaveData();
                }
                else
                {
                    Controller.shop.LoadData();
                }
            }
            // Unboxing cast: args[0] must be a boxed float, and a boxed int or double throws
            // InvalidCastException.
            Show((float)args[0]);
            if (args.Length > 1)
                nameBlock = (string)args[1];
            else
                nameBlock = "appshopready";
            ParentAdvanced.DoGlobalEvent(this, "on_init_unibill", Controller);
        }

        private void Show(float cost)
        {
            // Example: with cost 50000 and balance 15000, diff is 35000, which is above 30000 but
            // not above 70000, so indexBuy is 2, the 70000-coin pack in the default order. A
            // shortfall of 10000 or less, including a negative one, gives 0. With the default
            // order this picks the smallest pack whose reward covers the shortfall, up to 1000000.
            float diff = cost - Controller.Balance;
            indexBuy = 0;
            if (diff > 450000f)
            {
                indexBuy = 5;
            }
            else if (diff > 160000f)
            {
                indexBuy = 4;
            }
            else if (diff > 70000f)
            {
                indexBuy = 3;
            }
            else if (diff > 30000f)
            {
                indexBuy = 2;
            }
            else if (diff > 10000f)
            {
                indexBuy = 1;
            }
            // Needs at least six items in the shop, since index 5 can be chosen.
            ParentAdvanced.DoGlobalEvent(this, "on_show_fastbuy", Controller.shop[indexBuy].ItemName, Controller.shop[indexBuy].Reward.ToString(), Controller.shop[indexBuy].Cost.ToString() + "$");
            ParentAdvanced.DoGlobalEvent(this, "on_get_adcolony_state");
        }

        private void BuyInGlobalShop(string itemId)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_fastbuy_item", itemId);
        }

        public override void End(params object[] args)
        {
            switch ((string)args[0])
            {
                case "end_purchased_item":
                    args = args[1] as object[];
                    Debug.Log(" ->> " + args[0]);
                    // The receipt logic receives nameBlock so it can return to the same place.
                    ParentAdvanced.SetActiveLogic("appshopsendreceipt", new object[] { nameBlock });
                    break;
                case "end_purchase_failed":
                    ParentAdvanced.SetActiveLogic(nameBlock);
                    break;
                case "end_purchase_cancelled":
                    ParentAdvanced.SetActiveLogic(nameBlock);
                    break;
                case "end_get_adcolony_state":
                    // Here args[1] is the bool itself, not a nested array.
                    ParentAdvanced.DoGlobalEvent(this, "on_set_freecoins_btn_state", (bool)args[1]);
                    break;
            }
        }

        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_hide_fastbuy");
        }

        public override void Btn(params object[] args)
        {
            Debug.Log((string)args[0]);
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_BackBtn":
                    ParentAdvanced.SetActiveLogic(nameBlock);
                    break;
                case "btn_BuyBtn":
                    BuyInGlobalShop(Controller.shop[indexBuy].ItemId);
                    break;
                case "btn_GetFreeCoinsBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_show_adcolony");
                    // Leaves the fast-buy screen right after asking for the ad.
                    ParentAdvanced.SetActiveLogic(nameBlock);
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }
    }
}
