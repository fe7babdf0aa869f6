using ru.galnenex.narde;

/// <summary>
/// Board list of the shop screen; a board's click goes to the logic like BoardsView's.
/// </summary>
public class ShopBoardView : AssignerBase, IAssigner
{
    public void OnBtnClick(ItemModel im)
    {
        SendActiveLogic("end_on_item_click", im);
    }
}
