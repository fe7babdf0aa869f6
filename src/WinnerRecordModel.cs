/// <summary>
/// A row of the top players: a record like the others, whose place is the slot (rank - 1). view
/// is the row showing it, set by WinnerRecordView.Init.
/// </summary>
public class WinnerRecordModel : OtherRecordModel
{
    public WinnerRecordView view;

    public WinnerRecordModel(int place, int id, int score, string username, string avatar, bool itsMe)
        : base(place, id, score, username, avatar, itsMe)
    {
    }
}
