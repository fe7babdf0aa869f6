/*
 * Fills one history row: date above username, amount with "+" for a win (win_amount 50 shows
 * "+50"), and result text.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineHistoryItemView : UIComponent
{
    public Text NameDateText;
    public Text Amount;
    public Text Result;

    public void Init(HistoryModel model)
    {

        NameDateText.text = model.date + "\n" + model.username;
        Amount.text = ((model.win) ? "+" : "") + model.win_amount;
        Result.text = model.result_text;
    }

}
