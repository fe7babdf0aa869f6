using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SpriteRenderer))]
public class NativeSpriteAnimator : MonoBehaviour
{
	public int fps = 30; // Frames per second
    public Sprite[] sprites; // Array of textures to animate through
	public bool pause = false;
	private SpriteRenderer spriteRenderer;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		// With no sprites assigned, the current sprite becomes the only frame, so Length is never
		// 0 after Start.
		if(sprites.Length == 0) sprites = new Sprite[]{spriteRenderer.sprite};
	}


	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update() {}

	/// <summary>
	/// Play this instance.
	/// </summary>
	public void Play()
	{
		Play(fps);
	}

	/// <summary>
	/// Play the specified fps.
	/// </summary>
	/// <param name="fps">Fps.</param>
	public void Play(int fps)
	{
		if(sprites.Length > 0) StartCoroutine("StartAnim", fps);
	}
	
	/// <summary>
	/// Starts the animation once.
	/// </summary>
	/// <returns>The animation once.</returns>
	/// <param name="fps">Fps.</param>
	private IEnumerator StartAnimOnce(int fps)
	{
		for (var i = 0; i < sprites.Length; i++)
		{
			spriteRenderer.sprite = sprites[i];
			while (pause) yield return null;
			// Each frame lasts 1/fps seconds, for example about 0.033 s at 30 fps. An fps of 0
			// gives an infinite wait.
			yield return new WaitForSeconds(1f / fps);
		}
	}
}
