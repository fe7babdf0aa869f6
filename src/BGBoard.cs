/*
 * Builds a 28-unit board, lays out 15 chips per side in a fixed opening position and exports it as
 * a signed count array. The constructor creates every unit unowned (Player -1) before calling
 * Init, which places the chips, records each chip's stack index and registers it by name in the
 * static Board.chips table. ToGNUFormat later reads the units in the index order that PubEval's
 * pos parameter describes.
 */
using Newtonsoft.Json;

/// <summary>
/// 双陸のボードを表すクラス
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class BGBoard : Board {

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chips">Initメソッドにてボードに登録するChipModelの配列。</param>
	/// <seealso cref="Init(ChipModel[])"/>
	public BGBoard(ChipModel[] chips)
	{
		// ToGNUFormat also reads units 24 through 27, so all 28 must exist.
		units = new Unit[28];
		for (int i = 0; i < units.Length; i++) {
			units [i] = new Unit ();
			units [i].Player = -1;
		}
		
		Init (chips);
	}

	/// <param name="chips">Boardに登録するチップの配列。1組につき15個、2組で30個である。</param>
	public override void Init (ChipModel[] chips)
	{
		int p1 = 0;
		int p2 = 1;
	
		// chips list order
		// [w1, w2, w3, w4, w5, w6, w7, w8, w9, w10, w11, w12, w13, w14, w15,
		//  b16, b17, b18, b19, b20, b21, b22, b23, b24, b25, b26, b27, b28, b29, b30]
		
		for (int i = 0; i < 2; i++) { // positions 0 & 23
			// Chip i goes to player 0 and chip i + 15 to player 1 at mirrored units (0/23, 11/12,
			// 16/7, 18/5), giving each side 2 + 5 + 3 + 5 = 15 chips. The array therefore needs at
			// least 30 entries.
			chips [i].Pos = 0;
			chips [i].Player = p1;
			chips [i].Name = "w" + (i + 1).ToString ();
			units [0].Push (chips [i]);
			// CPos is the index just pushed, so the second chip on unit 0 gets CPos 1.
			chips [i].CPos = units [0].Count - 1;
			Board.chips.Add (chips [i].Name, chips[i]);
			
			chips [i + 15].Pos = 23;
			chips [i + 15].Player = p2;
			chips [i + 15].Name = "b" + (i + 16).ToString ();
			units [23].Push (chips [i + 15]);
			chips [i + 15].CPos = units [23].Count - 1;
			Board.chips.Add (chips [i + 15].Name, chips[i + 15]);
		}
		
		for (int i = 2; i < 7; i++) { // positions 11 & 12
			chips [i].Pos = 11;
			chips [i].Player = p1;
			chips [i].Name = "w" + (i + 1).ToString ();
			units [11].Push (chips [i]);
			chips [i].CPos = units [11].Count - 1;
			Board.chips.Add (chips [i].Name, chips[i]);

			chips [i + 15].Pos = 12;
			chips [i + 15].Player = p2;
			chips [i + 15].Name = "b" + (i + 16).ToString ();
			units [12].Push (chips [i + 15]);
			chips [i + 15].CPos = units [12].Count - 1;
			Board.chips.Add (chips [i + 15].Name, chips[i + 15]);
		}
		
		for (int i = 7; i < 10; i++) { // positions 7 & 16
			chips [i].Pos = 16;
			chips [i].Player = p1;
			chips [i].Name = "w" + (i + 1).ToString ();
			units [16].Push (chips [i]);
			chips [i].CPos = units [16].Count - 1;
			Board.chips.Add (chips [i].Name, chips[i]);
			
			chips [i + 15].Pos = 7;
			chips [i + 15].Player = p2;
			chips [i + 15].Name = "b" + (i + 16).ToString ();
			units [7].Push (chips [i + 15]);
			chips [i + 15].CPos = units [7].Count - 1;
			Board.chips.Add (chips [i + 15].Name, chips[i + 15]);
		}
		
		for (int i = 10; i < 15; i++) { // positions 5 & 18
			chips [i].Pos = 18;
			chips [i].Player = p1;
			chips [i].Name = "w" + (i + 1).ToString ();
			units [18].Push (chips [i]);
			chips [i].CPos = units [18].Count - 1;
			Board.chips.Add (chips [i].Name, chips[i]);
			
			chips [i + 15].Pos = 5;
			chips [i + 15].Player = p2;
			chips [i + 15].Name = "b" + (i + 16).ToString ();
			units [5].Push (chips [i + 15]);
			chips [i + 15].CPos = units [5].Count - 1;
			Board.chips.Add (chips [i + 15].Name, chips[i + 15]);
		}
		
		units [26].Player = -1;
		units [27].Player = -1;
		
		// Test receives the chips only after the standard layout is registered.
		if (TESTNardi.IsTEST) {
			Test (chips);
		}
	}

	/// <summary>
	/// 盤面を評価関数用の形式に変換する。
	/// このメソッドは一つの配置を局面ごとに評価し優劣をつける作業を行うために必要である。
	/// </summary>
	/// <returns>評価関数用の配置配列</returns>
	public int[] ToGNUFormat(){
		// Entries 1-24 shift units 0-23 up by one, and player 0's counts are negated. For example,
		// two player-0 chips on unit 0 give gnu[1] = -2, and two player-1 chips on unit 23 give
		// gnu[24] = 2.
		int[] gnu = new int[units.Length];
		for (int i = 0; i < gnu.Length; i++) {
			// Barに関して
			if (i == 0) {
				// Entries 0 and 27 are negated and 25 and 26 kept positive whatever the owner;
				// PubEval treats entry 26 equal to 15 as a win.
				gnu [i] = -units [26].Chips;
			}
			if (i > 0 && i < 25) {
				if (units [i -1].Player == 0) {
					gnu [i] = -units [i - 1].Chips;
				} else {
					gnu [i] = units [i - 1].Chips;
				}
			}
			if (i == 25) {
				gnu [i] = units [27].Chips;
			}
			if (i == 26) {
				gnu [i] = units [25].Chips;
			}
			if (i == 27) {
				gnu [i] = -units [24].Chips;
			}
		}

		return gnu;
	}
}
