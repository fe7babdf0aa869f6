using ru.galnenex.narde;

/// <summary>
/// Coin pack list of the shop screen; a pack's click goes to the logic like CoinsView's.
/// </summary>
public class ShopCoinsView : AssignerBase, IAssigner
{
    public void OnBtnClick(ItemModel im)
    {
        SendActiveLogic("end_on_item_click", im);
    }
}
