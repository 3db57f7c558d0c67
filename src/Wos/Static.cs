/*
 * Holds process-wide static fields; ships_inShop has no initializer, so it is null until something
 * assigns it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Wos
{
	public static class Static
	{
		public static int aaa;

		public static List<SpaceShip> ships_inShop;

	}

}
