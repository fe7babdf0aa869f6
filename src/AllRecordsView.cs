/// <summary>
/// The scores around the player: an OtherRecordView row per record.
/// </summary>
public class AllRecordsView : RecordRowsView<OtherRecordView>
{
    protected override void InitRow(OtherRecordView row, IRecord record)
    {
        row.Init(record.Place, record.Score, record.Username, record.ItsMe);
    }
}
