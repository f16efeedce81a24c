/*
 * IsCop is true only for a car and skin pair listed in policeLiveries, for example car 4 with skin
 * 3.
 */
using UnityEngine;

public class Menu : MonoBehaviour {
	static int[,] policeLiveries = { { 4, 3 }, { 6, 2 }, { 10, 4 } };

	public static bool IsCop (int car, int skin) {
		for (int i = 0; i < policeLiveries.GetLength(0); i++) {
			if (policeLiveries[i, 0] == car && policeLiveries[i, 1] == skin) {
				return true;
			}
		}
		return false;
	}
}
