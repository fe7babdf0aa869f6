/*
 * Buys one catalogue item chosen elsewhere: OnEnter takes the ItemModel from args[0] and fires the
 * buy event at once, and End handles the outcome. A completed purchase marks the item bought,
 * stores ads_disable = 1 in PlayerPrefs, logs the revenue to analytics and opens the receipt
 * logic. A failure or cancel returns to "appshopready".
 */
using UnityEngine;
using UnityEngine.Purchasing;
using ru.galnenex.narde;
using ru.galnenex.logic;

namespace ru.galnenex.narde
{
    public class AppShopGlobalBuy : MenuLogicBase
    {

        /// <summary>
        /// Held from OnEnter to End so the success branch knows which item was bought.
        /// </summary>
        private ItemModel im;

        public override void OnEnter(params object[] args)
        {
            Debug.Log(Controller.Active.GetType());
            im = (ItemModel)args[0];
            Debug.Log (im.ToString ());
            BuyInGlobalShop(im.ItemId);
        }

        private void BuyInGlobalShop(string itemId)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_buy_item", itemId);
        }

        public override void End(params object[] args)
        {
            switch ((string)args[0])
            {
                case "end_purchased_item":
                    args = args[1] as object[];
                    Debug.Log(" ->> " + args[0]);
                    Controller.shop.SetItemPurchase(im.ItemId, true);
                    PlayerPrefs.SetInt("ads_disable", 1);
                    PlayerPrefs.Save();
                    // The transaction id is the item id, and the revenue is the item's Cost
                    // converted to double.
                    MainSettings.GA.LogTransaction(new TransactionHitBuilder().SetTransactionID(im.ItemId).SetAffiliation("Google").SetRevenue((double)im.Cost));
                    ParentAdvanced.SetActiveLogic("appshopsendreceipt", new object[] { "appshopready" });
                    break;
                case "end_purchase_failed":
                    ParentAdvanced.SetActiveLogic("appshopready");
                    break;
                case "end_purchase_cancelled":
                    ParentAdvanced.SetActiveLogic("appshopready");
                    break;
            }
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_Menu":
                    // The menu button acts as the base back button.
                    base.Btn("btn_BackBtn");
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }

        private void RefreshShopData()
        {
            Controller.shop.SaveData();
        }
    }
}
