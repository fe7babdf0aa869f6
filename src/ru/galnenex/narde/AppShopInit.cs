/*
 * Prepares the coin shop before the shop screen opens. OnEnter asks for the shop to be created and
 * waits for end_shop_inited. End then loads the balance, fills Controller.shop through FillShop,
 * sends the catalogue to the views on the first pass only, and switches to "appshopready".
 * FillShop chooses between the default catalogue and saved data, and both paths end with the
 * "on_init_unibill" event.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace ru.galnenex.narde
{
    public class AppShopInit : NardiUnityLogicAdvanced
    {
        /// <summary>
        /// Set after the first end_shop_inited and stays true for the life of this instance.
        /// </summary>
        private bool filled;

        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_create_shop");
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + args[0].ToString());
            switch ((string)args[0])
            {
                case "end_shop_inited":
                    // The balance comes from the "game_balance" key, or 0 when that key is unset.
                    Controller.Balance = PlayerPrefs.GetInt("game_balance", 0);
                    FillShop();
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
                    // The shop's views keep their items: a second visit shows them as they are.
                    if (!filled)
                        ParentAdvanced.DoGlobalEvent(this, "on_shop_filled", Controller.shop);
                    filled = true;
                    ParentAdvanced.SetActiveLogic("appshopready");
                    break;
            }
        }

        private void FillShop()
        {
            // "-1" is the default returned when nothing is saved under "save_shop_items".
            if (PlayerPrefs.GetString("save_shop_items", "-1") == "-1")
            {
                // Without saved data an existing shop is kept, and only a missing one is built.
                if (Controller.shop == null)
                {
                    FirstFillShop();
                }
            }
            else
            {
                // With saved data, LoadShop runs first; FirstFillShop then builds the six default
                // items into a new collection and saves them.
                LoadShop();
                FirstFillShop();
            }
            ParentAdvanced.DoGlobalEvent(this, "on_init_unibill", Controller);
        }

        private void FirstFillShop()
        {
            // A new collection is created on every call, so any earlier Controller.shop is
            // replaced.
            Controller.shop = new ItemCollection();
            Controller.shop.Add(new ItemModel("ru.galnenex.narde.10000coins", string.Empty, ProductType.Consumable, ItemModel.ShopTypes.@global, false, 10000, 0, 2f, ItemModel.PurchaseTypes.coins));
            Controller.shop.Add(new ItemModel("ru.galnenex.narde.30000coins", string.Empty, ProductType.Consumable, ItemModel.ShopTypes.@global, false, 30000, 19, 5f, ItemModel.PurchaseTypes.coins));
            Controller.shop.Add(new ItemModel("ru.galnenex.narde.70000coins", string.Empty, ProductType.Consumable, ItemModel.ShopTypes.@global, false, 70000, 30, 10f, ItemModel.PurchaseTypes.coins));
            Controller.shop.Add(new ItemModel("ru.galnenex.narde.160000coins", string.Empty, ProductType.Consumable, ItemModel.ShopTypes.@global, false, 160000, 41, 20f, ItemModel.PurchaseTypes.coins));
            Controller.shop.Add(new ItemModel("ru.galnenex.narde.450000coins", string.Empty, ProductType.Consumable, ItemModel.ShopTypes.@global, false, 450000, 46, 50f, ItemModel.PurchaseTypes.coins));
            Controller.shop.Add(new ItemModel("ru.galnenex.narde.1000000coins", string.Empty, ProductType.Consumable, ItemModel.ShopTypes.@global, false, 1000000, 112, 100f, ItemModel.PurchaseTypes.coins));
            SaveShop();
        }

        private void LoadShop()
        {
            Controller.shop = new ItemCollection();
            Controller.shop.LoadData();
        }

        private void SaveShop()
        {
            Controller.shop.SaveData();
        }
    }
}
