/*
 * Dialog subclass that only publishes its instance through a static field once started.
 */
using UnityEngine;

public class DialogMarket : Dialog
{
	public static DialogMarket main;
	public override void Start ()
	{
		base.Start ();
		main = this;
	}
}
