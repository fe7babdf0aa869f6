/// <summary>
/// Carries the selected flag to OnSelected handlers; it is read-only after construction.
/// </summary>
public class SelectEventArgs
{
	public SelectEventArgs (bool s)
	{
		Selected = s;
	}

	public bool Selected { 
		get;
		private set;
	}
}
