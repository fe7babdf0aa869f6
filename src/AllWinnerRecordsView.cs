/// <summary>
/// The top players of the leaderboard: a WinnerRecordView row per record.
/// </summary>
public class AllWinnerRecordsView : RecordRowsView<WinnerRecordView>
{
    protected override void InitRow(WinnerRecordView row, IRecord record)
    {
        row.Init(record.Place, record.Id, record.Score, record.Username, record.ItsMe, record);
    }
}
