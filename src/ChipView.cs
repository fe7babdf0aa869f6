/*
 * Animates one chip sprite tied to a ChipModel. Init must run first: it links the model, creates
 * the move queue that Update reads and ties the Selector highlight to the model's selection event.
 * A move starts either directly through Move or from the queue, which Update drains one entry at a
 * time after a MoveDelay × NumInRow wait. MoveChip then steps the chip along a line or a parabola,
 * snaps it to the target and raises OnMoved once the queue is empty.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ChipView : MonoBehaviour
{
	/// <summary>
	/// 選択したかどうかを表すチップの画像
	/// </summary>
	public SpriteRenderer Selector;
	/// <summary>
	/// チップの画像
	/// </summary>
	public SpriteRenderer SpriteRenderer;
	/// <summary>
	/// MoveChipメソッドのstepに乗算して移動速度を調整する
	/// </summary>
	public float MoveChipLerpSpeed;
	/// <summary>
	/// 連続移動時、1個あたりの移動開始の遅延時間。
	/// </summary>
	public float MoveDelay;
	public bool IsUndoMove;
	private float a;
	private float b;
	private float c;
	private ChipModel model;
	private float chipMinDist = 0.001f;
	private bool isMovingLine;
	private float moveChipLerpStep;
	private Vector3 chipTargetPos;
	private Vector3 chipTargetScale;
	public bool isMoving;
	private bool isDelaying;
	private Queue<PartialMove> moveQueue;
	private AudioSource audioSource;
	private bool isInited;

	public event EventHandler OnMoved;
	public class PartialMove
	{
		public Vector3 NewPos;
		public Vector3 NewScale;
		public bool Line;
		public int NumInRow;
		public ChipView Chip;
		public bool IsHit;
	
		public PartialMove (ChipView chip, Vector3 pos, Vector3 scale, bool line = false, bool isHit = false)
		{
			Chip = chip;
			NewPos = pos;
			NewScale = scale;
			Line = line;
			IsHit = isHit;
			NumInRow = 0;
		}

		public PartialMove (ChipView chip, Vector3 pos, bool line = false, bool isHit = false): this (chip, pos, Vector3.one, line, isHit)
		{
		}
	}
	void Awake ()
	{
		audioSource = GetComponent<AudioSource> ();
		isInited = false;
	}
	// Use this for initialization
	void Start ()
	{
		Reset ();
	}

	public void Reset ()
	{
		Selector.enabled = false;
		isMoving = false;
		if (moveQueue != null) {
			moveQueue.Clear ();
		}
		isDelaying = false;
	}

	// Update is called once per frame
	void Update ()
	{
		if (isMoving) {
			// Each frame lerps from the current position with a growing step, so the chip covers a
			// rising share of the remaining gap. At speed 2 and 60 fps the step grows by about
			// 0.033 per frame.
			moveChipLerpStep += Time.deltaTime * MoveChipLerpSpeed;
			MoveChip (moveChipLerpStep, isMovingLine);
		}
		else if (moveQueue.Count > 0 && !isDelaying) {
			PartialMove nm = moveQueue.Dequeue ();
			StartCoroutine (StartMovingWithDelay (nm.NewPos, nm.NewScale, nm.Line, nm.NumInRow));
		}
	}

	public int Pos {
		get {
			return model.Pos;
		}
	}

	public int CPos {
		get {
			return model.CPos;
		}
	}

	public int Player {
		get {
			return model.Player;
		}
	}

	public void Init (ChipModel model)
	{
		this.model = model;
		this.gameObject.name = model.Name;
		this.model.view = this;
		isDelaying = false;
		moveQueue = new Queue<PartialMove> ();

		model.OnSelected += HandleOnSelected;
		isInited = true;
	}

	void HandleOnSelected (object sender, SelectEventArgs e)
	{
		Selector.enabled = e.Selected;
	}

	public void Move (Vector3 newPos, bool line, int num)
	{
		Move (newPos, Vector3.one, line, num);
	}

	public void Move (Vector3 newPos, Vector3 newScale, bool line, int num)
	{
		isMovingLine = line;
		moveChipLerpStep = 0;
		chipTargetPos = newPos;
		chipTargetScale = newScale;
		if (!line) {
			GetParabolaCoef(this.transform.position, chipTargetPos);
		}
		isMoving = true;
	}

	public void Move (PartialMove move)
	{
		Move (move.NewPos, move.NewScale, move.Line, move.NumInRow);
	}

	IEnumerator StartMovingWithDelay (Vector3 newPos, Vector3 newScale, bool line, int num)
	{
		isMovingLine = line;
		moveChipLerpStep = 0;
		chipTargetPos = newPos;
		chipTargetScale = newScale;
		if (!line) {
			GetParabolaCoef(this.transform.position, chipTargetPos);
		}
		isDelaying = true;
		yield return new WaitForSeconds (MoveDelay * num);
		isMoving = true;
		isDelaying = false;
	}

	private void MoveChip (float step, bool line)
	{
		// Only x and y count toward arrival, because the Vector3 converts to Vector2. The snap
		// below restores z.
		if (Vector2.Distance (this.transform.position, chipTargetPos) > chipMinDist) {
			if (line) {
				this.transform.position = Vector3.Lerp (this.transform.position, new Vector3 (chipTargetPos.x, chipTargetPos.y, chipTargetPos.z - 0.01f), step);
				this.transform.localScale = Vector3.Lerp (this.transform.localScale, chipTargetScale, step);
			} else {
				Vector3 lerp = ParabolaLerp(this.transform.position, new Vector3 (chipTargetPos.x, chipTargetPos.y, chipTargetPos.z - 0.01f), step);
				this.transform.localScale = GetNewChipScale(this.transform.localScale, this.transform.position.y, lerp.y);
				this.transform.position = lerp;
			}
		} else {
			this.transform.position = chipTargetPos;
			this.transform.localScale = chipTargetScale;
			moveChipLerpStep = 0;
			isMoving = false;
			model.IsMoving = false;
			// Unity's overloaded comparison makes this false for a destroyed component.
			if (this != null) {
				audioSource.Play ();	
			}
			if (moveQueue.Count == 0)
			{
				// OnMoved is raised without a null check, so a handler must be attached before the
				// last move ends.
				OnMoved (this, EventArgs.Empty);
			}
		}
	}

	private Vector3 ParabolaLerp(Vector3 from, Vector3 to, float t)
	{
		float newX;
		t = Mathf.Clamp01 (t);
		newX = from.x + ((to.x - from.x) * t);
		// x advances by t of the remaining gap and y follows the parabola; z stays at -0.55 until
		// the snap.
		return new Vector3 (newX, GetY(newX), -0.55f);
	}

	private Vector3 GetNewChipScale (Vector3 currentScale, float currentYPos, float newYPos)
	{
		float delta;
		// Rising y shrinks the chip: with Game.ChipScaleDelta 0.5, a y gain of 0.1 takes 0.0002
		// off each axis.
		delta = ((newYPos - currentYPos) / Game.ChipScaleDelta) * 0.001f;
		return new Vector3(currentScale.x - delta, currentScale.y - delta, currentScale.z - delta);
	}

	private void GetParabolaCoef(Vector3 startPosition, Vector3 endPosition)
	{
		float x0 = startPosition.x, y0 = startPosition.y;
		float x2 = endPosition.x, y2 = endPosition.y;
		float x1 = (endPosition.x + x0) / 2, y1 = 0;
		// Fits y = a·x² + b·x + c through the start, the end and x1 midway at y1 = 0. For example,
		// (0,-2) to (4,-2) gives a = -0.5, b = 2, c = -2. The start and end need different x;
		// otherwise dividing by x1 - x0 yields infinite or NaN values.
		a = ((y2 - (((x2 * (y1 - y0)) + (x1 * y0) - (x0 * y1)) / (x1 - x0))) / ((x2 * (x2 - x0 - x1)) + (x0 * x1)));
		b = (((y1 - y0) / (x1 - x0)) - (a * (x0 + x1)));
		c = (((x1 * y0) - (x0 * y1)) / (x1 - x0)) + (a * x0 * x1);
	}

	private float GetY(float x)
	{
		return a * (x * x) + b * x + c;
	}

	public bool Select {
		get {
			return model.Select;
		}
	}

	void OnDestroy ()
	{
		model.OnSelected -= HandleOnSelected;
	}
}
