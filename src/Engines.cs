using System.Collections.Generic;
using KSP;
using UnityEngine;

namespace RocketSmoke
{
	/// <summary>What an engine burns, as far as its smoke goes.</summary>
	internal enum Fuel { None, SolidBooster, LiquidFuel, LqdHydrogen, Methane, IntAir, Xenon }

	/// <summary>What the smoke needs to know of an engine: what it burns, how hard it runs, and where and how wide its nozzles are.</summary>
	internal static class Engines
	{
		/// <summary>Set once the feed is hooked: an engine is measured when it is found, not at its first burn.</summary>
		public static bool MeasureAhead;

		/// <summary>The fuel an engine burns, told from its propellants as the game names its resources; a turbine is None, so it is kept as a jet that leaves a trail only.</summary>
		public static Fuel Burns(ModuleEngines module, string part)
		{
			if (module.engineType == EngineType.Turbine) return Fuel.None;
			bool liquid = false;
			foreach (Propellant p in module.propellants) {
				switch (p.name) {
					case "SolidFuel": return Fuel.SolidBooster;
					case "LqdHydrogen": return Fuel.LqdHydrogen;
					case "LqdMethane": return Fuel.Methane;
					case "XenonGas": return Fuel.Xenon;
					case "IntakeAir": case "IntakeAtm": return Fuel.IntAir;
					// Only once nothing else is burnt with it: with intake air, it is an air-breather's.
					case "LiquidFuel": liquid = true; break;
				}
			}
			return liquid ? Fuel.LiquidFuel : Fuel.None;
		}

		/// <summary>How hard an engine runs now, 0 to 1: its thrust against its greatest, and 0 unless it is lit and has not flamed out.</summary>
		public static float Running(ModuleEngines module)
		{
			if (!module.EngineIgnited || module.flameout || module.maxThrust <= 0f) return 0f;
			return Mathf.Clamp01(module.finalThrust / module.maxThrust);
		}

		/// <summary>How long a fuel's visible flame is at full thrust, in metres, from the nozzles' mean radius: a solid booster's the longest, kerosene's and methane's shorter, the rest shortest.</summary>
		public static float Flame(Fuel fuel, float span)
		{
			switch (fuel) {
				case Fuel.SolidBooster: return 24f * span;
				case Fuel.LiquidFuel: case Fuel.Methane: return 14f * span;
				default: return 6f * span;
			}
		}

		/// <summary>A nozzle's radius in metres, guessed from its share of the engine's greatest thrust: about 0.5 for 215 kN, growing with the square root.</summary>
		public static float Guess(ModuleEngines module, float share) { return 0.5f * Mathf.Sqrt(module.maxThrust * share / 215f); }

		/// <summary>Measures a nozzle's mouth from the part's model: radius, half its bell's width across the nozzle's facing, shared among the nozzles in the same bell; rim, how far along the facing the bell ends. False where no bell holds the nozzle, or the one found is no bell for the guess.</summary>
		public static bool Mouth(Part part, Transform nozzle, IList<Transform> all, float guess, ref float radius, ref float rim, bool log)
		{
			// The smallest renderer round the nozzle is its bell; particles are the game's effects,
			// not the model.
			Renderer bell = null;
			foreach (Renderer r in part.GetComponentsInChildren<Renderer>(true))
				if (!(r is ParticleSystemRenderer) && r.bounds.Contains(nozzle.position) && (bell == null || r.bounds.size.sqrMagnitude < bell.bounds.size.sqrMagnitude)) bell = r;
			if (bell == null) return false;
			Bounds b = bell.bounds;
			Vector3 f = nozzle.forward, square = new Vector3(Mathf.Abs(f.x), Mathf.Abs(f.y), Mathf.Abs(f.z));
			// The bounds are square to the world: the width across is their widest side that the
			// facing does not run along.
			Vector3 across = Vector3.Scale(b.size, new Vector3(1f, 1f, 1f) - square);
			int sharing = 0;
			foreach (Transform t in all) if (t != null && b.Contains(t.position)) sharing++;
			float found = 0.5f * Mathf.Max(across.x, Mathf.Max(across.y, across.z)) / Mathf.Sqrt(sharing);
			if (found > 3f * guess || found < guess / 3f) return false;
			radius = found;
			rim = Vector3.Dot(b.center - nozzle.position, f) + Vector3.Dot(b.extents, square);
			if (log) Smoke.Log(part.name + ": a nozzle of " + radius.ToString("0.00") + " m against a guess of " + guess.ToString("0.00") + ", its rim " + rim.ToString("0.00") + " m on.");
			return true;
		}
	}
}
