/*
 * A ship whose rotor spins from init until clear, which stops it before the base cleanup.
 */
using UnityEngine;

public class Samolot : Ship
{
	public RotorScale rotor;

	public override void init (bool le, Transform tl, Transform br)
	{
		base.init (le, tl, br);
		rotor.moving = true;
	}

	public override void clear ()
	{
		rotor.moving = false;
		base.clear ();
	}
}
