/*
 * Adds a TextMesh label to the sprite button. The label fades to 0.7 alpha when disabled, and on
 * enable returns to opaque white at its original local position unless SaveColor is set. It shifts
 * by (dx, dy) while pressed.
 */
using UnityEngine;

public class Native2dSimpleButtonWithText : Native2dSimpleButton
{
	public TextMesh textOnButton = null;
	public bool SaveColor = false;
	public float dx;
	public float dy;
	
	private Vector3 originTexPos;

	protected override void Start()
	{
		// Captured before base.Start, whose RefreshButton may call Enable and move the label to
		// originTexPos.
		if(textOnButton != null) originTexPos = textOnButton.transform.localPosition;
		
		base.Start();
	}
	public override void Disable()
	{
		base.Disable();
		if(textOnButton != null) textOnButton.color = new Color(textOnButton.color.r, textOnButton.color.g, textOnButton.color.b, 0.7f);
	}
	public override void Enable()
	{
		base.Enable();
		if(textOnButton != null && SaveColor == false)
		{
			textOnButton.color = new Color(1, 1, 1, 1);
			textOnButton.transform.localPosition = originTexPos;
		}
	}

	public override void Down()
	{		
		base.Down();
		// Down subtracts the offset and Up adds it back, so a full press and release returns the
		// label to where it was.
		if(textOnButton != null && !buttonDisable && buttonPressedSprite != null) textOnButton.transform.position = new Vector3(textOnButton.transform.position.x - dx, textOnButton.transform.position.y - dy, textOnButton.transform.position.z);
	}

	public override void Up()
	{
		base.Up();
        if (textOnButton != null && !buttonDisable && buttonPressedSprite != null) textOnButton.transform.position = new Vector3(textOnButton.transform.position.x + dx, textOnButton.transform.position.y + dy, textOnButton.transform.position.z);
	}
}
