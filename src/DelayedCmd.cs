/*
 * Pairs an integer command code with its arguments, and treats two instances as equal when both
 * the codes and the arguments match.
 */
using System.Linq;
using ru.galnenex.utils;

public class DelayedCmd
{
	public int CMD;
	public object[] Args;
	
	public DelayedCmd( int cmd, params object[] args )
	{
		CMD = cmd;
		Args = args;
	}

	public bool Equals( DelayedCmd dc )
	{
		// Arguments are compared pairwise in order with each element's Equals, so (1, 2) and (2,
		// 1) differ.
		return dc != null && dc.CMD == CMD && Args.SequenceEqual(dc.Args);
	}

	public override bool Equals ( object obj)
	{
		return Equals(obj as DelayedCmd);
	}

	public override string ToString ()
	{
		return string.Format("[DelayedCmd: CMD={0}, Args={1}]", CMD, U.ToString(Args));
	}
}
