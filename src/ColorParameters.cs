/*
 * An asset holding the game background sprite and color, plus the hoop back, hoop front and
 * support sprites.
 */
using UnityEngine;

public class ColorParameters : ScriptableObject {

	[Header ("Game")]
	public Sprite 				gameBackground;
	public Color 				gameBackgroundColor;

	[Header ("Basket")]
	public Sprite 				hoopBack;
	public Sprite 				hoopFront;
	public Sprite 				support;
}
