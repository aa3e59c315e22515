// A stand-in for the Volumetric Explosions mod, the volumetric smoke renderer: it draws nothing, but
// asks for smoke once a frame and keeps, for that frame, each exhaust it takes to draw.
using System;
using System.Collections.Generic;
using KSP;
using UnityEngine;

namespace VolumetricExplosions
{
	/// <summary>An engine's exhaust, as it is handed in.</summary>
	public struct Exhaust
	{
		/// <summary>The same for the same engine, frame after frame; tint: the kind of particle drawn.</summary>
		public int id, tint;

		/// <summary>Where the exhaust leaves the nozzles, the way it goes, and the ship's speed over the ground.</summary>
		public Vector3d rim, along, going;

		/// <summary>The nozzle's radius and the flame's length in metres, and how hard the engine runs, 0 to 1.</summary>
		public float nozzle, flame, running;

		/// <summary>How much smoke, how light and how warm it is, and how long it lasts in seconds.</summary>
		public float amount, shade, warm, lasts;

		/// <summary>The ship's transform, which the smoke near the nozzles moves with.</summary>
		public Transform rides;
	}

	/// <summary>The mod's flight add-on: once a frame it asks for the smoke to draw.</summary>
	[KSPAddon(KSPAddon.Startup.Flight, false)]
	public sealed class Sources : MonoBehaviour
	{
		/// <summary>Raised once a frame: the smoke to draw is handed in now.</summary>
		public static event Action Asked;

		/// <summary>True while the add-on runs.</summary>
		public static bool Ready { get; private set; }

		/// <summary>The level of cloud over a point at a world time, 0 to 1, where a weather mod has set it; null where there is none.</summary>
		public static Func<Vector3d, double, float> Damp;

		/// <summary>The exhaust taken this frame.</summary>
		public static readonly List<Exhaust> Taken = new List<Exhaust>();

		/// <summary>Runs from the moment it is made.</summary>
		void Awake() { Ready = true; }

		/// <summary>Forgets the last frame's exhaust and asks for this one's.</summary>
		void Update() { Taken.Clear(); if (Asked != null) Asked(); }

		/// <summary>Runs no more.</summary>
		void OnDestroy() { Ready = false; }

		/// <summary>Takes an exhaust to draw this frame: while the add-on runs, where there is smoke in it and air at its rim to hold it.</summary>
		public static bool Burning(ref Exhaust e)
		{
			CelestialBody body = FlightGlobals.currentMainBody;
			if (!Ready || e.amount <= 0f || body == null) return false;
			if (FlightGlobals.getStaticPressure(body.GetAltitude(new Vector3((float)e.rim.x, (float)e.rim.y, (float)e.rim.z)), body) <= 0) return false;
			Taken.Add(e);
			return true;
		}
	}
}
