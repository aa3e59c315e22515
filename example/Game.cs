using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Keystone;
using KSP;
using RocketSmoke;
using UnityEngine;
using VolumetricExplosions;

namespace Example
{
	/// <summary>
	/// Does the game's part for the plug-in, and no more: it loads the add-ons, builds a flight scene
	/// from the command line, runs two seconds of it and prints what the plug-in did.
	/// </summary>
	public static class Game
	{
		/// <summary>An engine of the scene, with the game's own smoke for it.</summary>
		public sealed class Engine
		{
			/// <summary>The engine.</summary>
			public ModuleEngines Module;
			/// <summary>The game's smoke for it, and the surface effect it raises.</summary>
			public ParticleSystemRenderer Smoke;
			public ModuleSurfaceFX Dust;
		}

		/// <summary>The scene's engines, in the order they were named.</summary>
		public static readonly List<Engine> Engines = new List<Engine>();
		/// <summary>The assemblies the add-ons are made from.</summary>
		private static readonly List<Assembly> plugins = new List<Assembly>();

		/// <summary>Arguments: the engines, each named by its propellants joined by + (or jet), pad, height=M, throttle=T, weather=L, any setting as key=value, and --without-volumetric-explosions.</summary>
		public static void Main(string[] args)
		{
			Load(Array.IndexOf(args, "--without-volumetric-explosions") < 0);
			Fly(args);
			MonoBehaviour.Run(100, 0.02f);
			Kit.Find("Rocket Smoke").Show();
			if (plugins.Count > 1) Taken();
			Theirs();
			Leave();
			Console.WriteLine("The scene is over:");
			Theirs();
		}

		/// <summary>Loads the plug-in, and Volumetric Explosions where it is installed, and makes their add-ons of the game's start.</summary>
		public static void Load(bool volumetric)
		{
			plugins.Clear();
			plugins.Add(typeof(Trails).Assembly);
			if (volumetric) plugins.Add(Volumetric());
			Make(KSPAddon.Startup.Instantly);
		}

		/// <summary>Kept apart, since naming a type of Volumetric Explosions loads it when the method is compiled.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)] private static Assembly Volumetric() { return typeof(Sources).Assembly; }

		/// <summary>Makes the add-ons of a point of the game, each on a game object of its own.</summary>
		private static void Make(KSPAddon.Startup when)
		{
			foreach (Assembly a in plugins) foreach (Type t in a.GetTypes()) {
				KSPAddon addon = t.GetCustomAttribute<KSPAddon>();
				if (addon != null && addon.startup == when) new GameObject(t.Name).AddComponent(t);
			}
		}

		/// <summary>Builds a flight scene from the arguments and makes the flight's add-ons: a planet with air, and over it a ship under the engines named, on a pad where asked.</summary>
		public static void Fly(params string[] args)
		{
			Make(KSPAddon.Startup.Flight);
			float height = 70f, throttle = 1f, weather = -1f;
			foreach (string arg in args) {
				int at = arg.IndexOf('=');
				if (at < 0) continue;
				string key = arg.Substring(0, at), value = arg.Substring(at + 1);
				if (key == "height") height = Number(value);
				else if (key == "throttle") throttle = Number(value);
				else if (key == "weather") weather = Number(value);
				else if (!Kit.Find("Rocket Smoke").Set(key, value)) Console.WriteLine("No such setting: " + key);
			}
			if (plugins.Count > 1) Weather(weather);
			CelestialBody planet = new CelestialBody { atmosphere = true, atmosphereContainsOxygen = true, Radius = 600000, position = new Vector3d(0, -600000, 0) };
			Vessel ship = Child("ship", null, new Vector3(0f, height, 0f)).AddComponent<Vessel>();
			ship.loaded = true;
			ship.mainBody = FlightGlobals.currentMainBody = planet;
			FlightGlobals.VesselsLoaded.Clear();
			FlightGlobals.VesselsLoaded.Add(ship);
			FlightGlobals.ActiveVessel = ship;
			Engines.Clear();
			foreach (string arg in args) {
				if (arg == "pad") {
					// Its top 5 m under the ship's middle.
					GameObject pad = Child("launch pad", null, new Vector3(0f, height - 5f, 0f));
					pad.AddComponent<LaunchPadFX>();
					pad.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);
				} else if (arg.IndexOf('=') < 0 && !arg.StartsWith("--")) Engines.Add(Build(arg, ship, throttle));
			}
		}

		/// <summary>A number as written on the command line.</summary>
		private static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

		/// <summary>Hands Volumetric Explosions the weather's level of cloud, or none where there is no weather mod (below 0).</summary>
		[MethodImpl(MethodImplOptions.NoInlining)] private static void Weather(float level) { Sources.Damp = level < 0f ? null : (at, ut) => level; }

		/// <summary>A new game object under a parent, at a point in the world.</summary>
		private static GameObject Child(string name, Transform parent, Vector3 at)
		{
			GameObject g = new GameObject(name);
			g.transform.parent = parent;
			g.transform.position = at;
			return g;
		}

		/// <summary>
		/// An engine part on the ship, 4 m beside the last: its engine burning the propellants named
		/// (jet: a turbine), lit at the throttle, its nozzle half a metre into its bell and pointing
		/// down; the game's own smoke under it; and its surface effect.
		/// </summary>
		private static Engine Build(string name, Vessel ship, float throttle)
		{
			Vector3 at = ship.transform.position + new Vector3(4f * ship.parts.Count, 0f, 0f);
			Part part = Child(name, ship.transform, at).AddComponent<Part>();
			ship.parts.Add(part);
			part.vessel = ship;
			part.flightID = (uint)ship.parts.Count;
			ModuleEngines module = part.gameObject.AddComponent<ModuleEngines>();
			module.engineType = name == "jet" ? EngineType.Turbine : EngineType.Generic;
			foreach (string p in (name == "jet" ? "LiquidFuel+IntakeAir" : name).Split('+')) module.propellants.Add(new Propellant { name = p });
			module.EngineIgnited = true;
			module.maxThrust = 200f;
			module.finalThrust = 200f * throttle;
			Transform nozzle = Child("thrustTransform", part.transform, at + new Vector3(0f, -0.5f, 0f)).transform;
			nozzle.forward = new Vector3(0f, -1f, 0f);
			module.thrustTransforms.Add(nozzle);
			Child("bell", part.transform, at).AddComponent<Renderer>().bounds = new Bounds(at + new Vector3(0f, -1f, 0f), new Vector3(1.2f, 2f, 1.2f));
			ParticleSystemRenderer smoke = Child("smoke", part.transform, at).AddComponent<ParticleSystemRenderer>();
			smoke.gameObject.AddComponent<ParticleSystem>();
			ModuleSurfaceFX dust = part.gameObject.AddComponent<ModuleSurfaceFX>();
			part.Modules.Add(module);
			part.Modules.Add(dust);
			dust.thrustProviderModuleIndex = part.Modules.IndexOf(module);
			dust.fxMax = 1f;
			return new Engine { Module = module, Smoke = smoke, Dust = dust };
		}

		/// <summary>Prints each exhaust Volumetric Explosions took in the last frame.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void Taken()
		{
			foreach (Exhaust e in Sources.Taken)
				Console.WriteLine("Exhaust at " + N(e.rim.x) + ", " + N(e.rim.y) + " m: amount " + N(e.amount) + ", shade " + N(e.shade) + ", warm " + N(e.warm) + ", lasts " + N(e.lasts) + " s, tint " + e.tint + ", nozzle " + N(e.nozzle) + " m, flame " + N(e.flame) + " m, running " + N(e.running));
		}

		/// <summary>Prints, for each engine, whether the game's own smoke is hidden.</summary>
		private static void Theirs()
		{
			foreach (Engine e in Engines)
				Console.WriteLine(e.Module.name + ": the game's smoke " + (e.Smoke.forceRenderingOff ? "hidden" : "drawn") + ", its surface effect at " + N(e.Dust.fxMax));
		}

		/// <summary>A number to three places at most.</summary>
		private static string N(double d) { return d.ToString("0.###", CultureInfo.InvariantCulture); }

		/// <summary>Ends the scene as the game does: every object in it is destroyed, the add-ons first, being made first.</summary>
		public static void Leave() { foreach (GameObject g in UnityEngine.Object.FindObjectsOfType<GameObject>()) UnityEngine.Object.Destroy(g); }
	}
}
