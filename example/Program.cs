// The start: builds the race scene for the mode and map given, lets a second player join, runs the frames and prints what came of it.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int mode = args.Length > 0 ? int.Parse(args[0]) : 0;
		float seconds = args.Length > 1 ? float.Parse(args[1]) : 10f;
		int map = args.Length > 2 ? int.Parse(args[2]) : 1;
		if (mode < 0 || mode > 7) {
			Console.Error.WriteLine("usage: Example [mode 0-7] [seconds] [map]");
			return 2;
		}

		RaceScene scene = RaceScene.Start(mode, map);
		scene.AddRemote();
		Engine.Frame();
		GameObject car = scene.spawner.clone;
		// The host is the physics engine: the driver holds the throttle, so the car rolls forward.
		car.GetComponent<Rigidbody>().velocity = car.transform.forward * 12f;
		Engine.Run(seconds);

		Console.WriteLine("mode {0}, map {1}, {2} s", mode, map, seconds);
		Console.WriteLine("car: {0} at {1}", car.name, car.transform.position);
		Console.WriteLine("speed label: {0}", scene.ui.speedLabel.text);
		Console.WriteLine("round started: {0}", scene.spawner.gameStarted);
		foreach (LerpCar c in scene.Cars()) {
			Console.WriteLine("mode view car: {0} of {1}", c.name, c.photonView.owner.name);
		}
		if (mode == 2 || mode == 3) {
			PhotonPlayer holder = mode == 2 ? CrownView.instance.crownOwner : BombView.instance.bombOwner;
			Console.WriteLine("holder: {0}, ended: {1}", holder.name, mode == 2 ? CrownView.instance.ended : BombView.instance.ended);
		}
		foreach (PhotonPlayer p in PhotonNetwork.playerList) {
			Console.WriteLine("score: {0} {1}", p.name, p.GetScore());
		}
		Console.WriteLine("errors: {0}", Engine.errors.Count);
		return Engine.errors.Count == 0 ? 0 : 1;
	}
}
