/*
 * Scores a board with a linear evaluation. PubEval returns 1e8 at once when pos[26] is 15.
 * Otherwise SetX turns pos into 122 features, and the result is their dot product with a fixed
 * weight table: wr when race is 1, wc for any other value. Each call replaces the static x field
 * with a fresh feature array, so x holds the last evaluation's features.
 */
using System;

/// <summary>
/// 双陸評価関数
/// </summary>
public class BackgammonWeightFunc
{
	// ルール定数
	/// <summary>
	/// 重みの個数
	/// </summary>
	private static int COUNT = 122;
	
	// 重み
	/// <summary>
	/// レースの場合の重み
	/// </summary>
	private static float[] wr = { 
		-0.06f, 0.06f, 0.094f, -0.037f, 0.039f, 
				0.076f, -0.398822f, -0.651534f, -0.252295f, -0.88173f,
				0.076f, -0.262855f, -0.516324f, -0.247976f, -0.860779f,
				0.039f, -0.2193f, -0.440971f, -0.223653f, -0.803437f,
				0.05f, -0.193286f, -0.383928f, -0.197875f, -0.721095f,
				-0.079f, -0.184218f, -0.366563f, -0.203616f, -0.947985f,
				-0.073f, -0.134738f, -0.259017f, -0.114073f, -0.415172f,
				-0.001f, -0.125476f, -0.221667f, -0.0728137f, -0.121289f,
				0.04f, -0.116535f, -0.22204f, -0.083004f, -0.275122f,
				-0.089f, -0.107453f, -0.211692f, -0.0870194f, -0.353833f,
				0.017f, -0.0979973f, -0.190342f, -0.0818158f, -0.158724f,
				-0.02f, -0.0883358f, -0.179094f, -0.0817624f, -0.270055f,
				0.045f, -0.0699464f, -0.143084f, -0.0697164f, -0.24755f,
				-0.045f, -0.0595247f, -0.119608f, -0.0619006f, -0.223778f,
				0.024f, -0.0474847f, -0.0995226f, -0.0523592f, -0.19649f,
				-0.017f, -0.0389927f, -0.0843356f, -0.0430829f, -0.166478f,
				0.024f, -0.0320737f, -0.0730708f, -0.0342761f, -0.126206f,
				0.082f, -0.0307392f, -0.0679245f, -0.0316217f, -0.118992f,
				0.1f, 0.0173454f, 0.0259883f, 0.00211445f, 0.00331408f,
				-0.086f, 0.0150914f, 0.0260856f, 0.00503673f, 0.00979173f,
				-0.075f, 0.0124f, 0.0221275f, 0.0062181f, 0.0103879f,
				0.072f, 0.0123888f, 0.0175238f, -0.000477703f, -0.00544796f,
				-0.043f, 0.0109673f, 0.0132052f, -0.00382136f, -0.0208893f,
				0.06f, 0.0143034f, 0.0082686f, -0.0143786f, -0.0454994f,
				0.05f, 0.683018f
	};
	/// <summary>
	/// コンタクト時の重み
	/// </summary>
	private static float[] wc = {
		0.0124472f, -0.151818f, -0.29747f, -0.186109f, -0.73623f,
					-0.0107387f, -0.157101f, -0.249134f, -0.149832f, -0.596373f,
					-0.0350014f, -0.132509f, -0.177952f, -0.128616f, -0.553694f,
					-0.0752648f, -0.125214f, -0.132891f, -0.1154f, -0.479202f,
					-0.117492f, -0.117583f, -0.105439f, -0.09763f, -0.446199f,
					-0.22663f, -0.115527f, -0.109997f, -0.110788f, -0.716081f,
					-0.184478f, -0.116056f, -0.0808076f, -0.0610787f, -0.280965f,
					-0.152213f, -0.0803743f, -0.0918863f, -0.0663516f, -0.215243f,
					-0.134196f, -0.0822892f, -0.0552063f, -0.0347085f, -0.218164f,
					-0.123071f, -0.0772832f, -0.043441f, -0.0313416f, -0.253675f,
					-0.090163f, -0.0729147f, -0.0329689f, -0.0274027f, -0.0688112f,
					-0.134465f, -0.0535753f, -0.0160955f, -0.020378f, -0.108715f,
					-0.0821546f, -0.0382928f, -0.0167593f, -0.0411204f, -0.0672203f,
					-0.0577512f, -0.0354665f, 0.000997582f, -0.00867965f, -0.0144719f,
					-0.00981009f, -0.0331817f, 0.0262071f, 0.000653599f, -0.0345104f,
					-0.0273538f, -0.0310019f, 0.0459988f, 0.0019579f, -0.0114673f,
					-0.0799056f, -0.0266066f, 0.052087f, -0.00327258f, -0.0152772f,
					-2.78342e-05f, -0.0379443f, 0.077124f, -0.00437004f, -0.0351153f,
					-0.00778039f, -0.114402f, 0.114096f, 0.00630849f, -0.00526714f,
					0.0475478f, -0.0512507f, 0.160729f, 0.00850777f, 0.00171011f,
					0.0946164f, -0.0236672f, 0.137438f, -0.00429855f, -0.00904377f,
					0.12077f, -0.0241387f, 0.1144f, -0.0094151f, -0.0494001f,
					0.131239f, -0.0357692f, 0.0869664f, -0.0332509f, -0.129276f,
					0.156875f, -0.0351908f, 0.0608629f, -0.041009f, -0.164081f,
					0.3855f, -0.742681f
	};
	/// <summary>
	/// 配置を入力とする配列
	/// </summary>
	private static float[] x = new float[COUNT];

    /// <summary>
    /// 評価関数
    /// 必要な局面情報は配置のみ。(当然必要なデータは渡す必要がある。) 
    /// </summary>
    /// <param name="race">どちらのルール向けの評価値にするか</param>
    /// <param name="pos">配置情報。配列で入れる。Ｂ１をpos[24]に、Ｗ1をpos[1]に入れ、pos[0]にWバー、pos[25]にBバー、
    /// pos[26]に脱出ゲージを入れる。</param> 
	/// <returns>局面の評価値</returns>
	public static float  PubEval(int race, int[] pos)
	{
		int  i;      // Temporary variables.
		float  output = 0.0f;     // holds ouput value to return
	
		// Only an exact 15 short-circuits; any other value, even above 15, goes on to weighting.
		if(pos[26] == 15)       // Return 100,000,000 for player winning all chips.
		{
			return (1e08f);
		} 

		x = SetX(pos);       // Convert board to inputs.

		if(race == 1)		// 引数のraceが1ならレース向けの評価関数を使用する
		{
			// Weight vector for racing calculated with TD(0) and noise=0.12
			for(i=0;i<COUNT;i++)
			{
				// wr and wc must each hold at least COUNT entries. Entries 0-119 weigh the
				// five-slot point blocks and 120-121 the two scalar features.
				output += wr[i] * x[i];
			}
		} else
		{
			// Weight vector for contact calculated with TD(0) and noise=0.12
			for(i=0;i<COUNT;i++)
			{
				output += wc[i] * x[i];
			}
		}
		
		return (output);
	}

    /// <summary>
    /// 評価関数の入力配列xを作る関数
    /// </summary>
    /// <param name="pos">配置情報。ルールはPubEvalと同じ</param>
    /// <returns>評価関数の入力配列x</returns>
	private static float[] SetX(int[] pos)
	{
		int  i;
		float[] x = new float[COUNT];      // Returned array

		for(i=0;i<x.Length;i++)
		{
			x[i] = 0.0f;
		}

		for(i=1;i<=24;i++)
		{
			int index = i - 1;
			// Block 0 reads pos[24] and block 23 reads pos[1], so point order is reversed. pos[25]
			// and pos[27] are never read.
			int n     = pos[25-i];

			if(n == 0)
			{
				continue;
			}

			// -1 is the only negative count encoded; -2 or lower leaves the point's five slots at
			// zero.
			if(n == -1)
			{
				x[5*index  ] = 1.0f;
			}

			if(n == 1)
			{
				x[5*index+1] = 1.0f;
			}

			// Slots overlap: n = 2 sets only slot 2, n = 3 sets slots 2 and 3, and n = 5 sets slot
			// 2 plus slot 4 = (5 - 3) / 2 = 1.0.
			if(n >= 2)
			{
				x[5*index+2] = 1.0f;
			}

			if(n == 3)
			{
				x[5*index+3] = 1.0f;
			}

			if(n >= 4)
			{
				x[5*index+4] = (n - 3) / 2.0f;
			}
		}

		// The cast keeps halves, so pos[0] = 3 gives -1.5.
		x[120] = -((float)pos[0]/2.0f);
		// pos[26] = 6 gives 0.4; 15 never reaches here from PubEval.
		x[121] = pos[26] / 15.0f;			// What is colour's home?

		return  x;
	}
}
