using System;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 各チップを表すクラス
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class ChipModel {
	/// <summary>
	/// チップが置かれているポイント。未配置の場合は-1である。
	/// </summary>
	private int pos = -1;
	/// <summary>
	/// カラム内でのチップの位置。未配置の場合は-1である。
	/// </summary>
	private int cpos = -1;
	/// <summary>
	/// 0が黄色で1が黒である。引数で使われるplayerIndexと対比しやすい。
	/// </summary>
	private int player;
	/// <summary>
	/// チップを選択したかどうかを表している。
	/// Limit the usage of this variable from ChipView.
	/// </summary>
	private bool select;
	/// <summary>
	/// チップの名前。
	/// </summary>
	private string name;
	/// <summary>
	/// Limit the usage of this variable from ChipView.
	/// </summary>
	private bool isMoving;
	public ChipView view;

	public event SelectEventHandler OnSelected;

	/// <summary>
	/// The handler receives the ChipModel as sender and the new Select value in the event args.
	/// </summary>
	public delegate void SelectEventHandler (object sender, SelectEventArgs e);

	/// <summary>
	/// Only members marked JsonProperty are serialized under OptIn, so Select, IsMoving and view
	/// are left out of JSON.
	/// </summary>
	[JsonProperty]
	public int Pos {
		get {
			return pos;
		}
		set
		{
			pos = value;
		}
	}
	[JsonProperty]
	public int CPos {
		get {
			return cpos;
		}
		set
		{
			cpos = value;
		}
	}
	[JsonProperty]
	public int Player {
		get {
			return player;
		}
		set
		{
			player = value;
		}
	}

	/// <summary>
	/// チップが選ばれたらSelectにtrueが入り、ChipViewにイベントを渡す
	/// </summary>
	public bool Select { 
		get 
		{
			return select;
		}
		set
		{
			select = value;
			// The event fires on every assignment, including one that sets the same value again.
			if (OnSelected != null) {
				OnSelected (this, new SelectEventArgs (select));
			}
		}
	}
	[JsonProperty]
	public string Name {
		get {
			return name;
		}
		set
		{
			name = value;
		}
	}

	/// <summary>
	/// チップが現在移動しているかどうかを表す
	/// </summary>
	public bool IsMoving {
		get {
			return isMoving;
		}	
		set
		{
			isMoving = value;
		}
	}

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="ChipModel"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="ChipModel"/>.</returns>
	public override string ToString ()
	{
		return string.Format ("[ChipModel: Pos={0}, CPos={1}, Player={2}, Name={3}]", Pos, CPos, Player, Name);
	}
}
