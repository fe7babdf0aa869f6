/// <summary>
/// Wraps a mails array, which stays null until it is assigned.
/// </summary>
public class MailsListModel
{
	public MailsListModel()
	{
	}

	public MailModel[] mails
	{
		get;
		set;
	}
}
