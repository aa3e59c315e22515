// A stand-in for the game's own API, as the plug-in uses it: the add-ons' mark, the parts, engines
// and ships of a flight scene, the planet under them, and its air, computed from the height. Plain
// fields, set by whatever builds the scene, stand for what the game fills in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace KSP
{
	/// <summary>Marks a behaviour that the game makes at a point of its own: at start, or in every flight scene.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class KSPAddon : Attribute
	{
		/// <summary>The points at which add-ons are made.</summary>
		public enum Startup { Instantly, Flight }

		/// <summary>When it is made.</summary>
		public readonly Startup startup;

		/// <summary>An add-on made at a point; once: only the first time.</summary>
		public KSPAddon(Startup startup, bool once) { this.startup = startup; }
	}

	/// <summary>A part of a ship, with its modules.</summary>
	public class Part : MonoBehaviour
	{
		/// <summary>Its modules, in their order on the part.</summary>
		public readonly List<PartModule> Modules = new List<PartModule>();

		/// <summary>The ship it is on.</summary>
		public Vessel vessel;

		/// <summary>What kind of part it is; null where the game has not said.</summary>
		public AvailablePart partInfo;

		/// <summary>Its number in this flight.</summary>
		public uint flightID;

		/// <summary>Its modules of a type.</summary>
		public List<T> FindModulesImplementing<T>() where T : class { return Modules.OfType<T>().ToList(); }
	}

	/// <summary>A kind of part.</summary>
	public sealed class AvailablePart
	{
		/// <summary>The kind's name.</summary>
		public string name;
	}

	/// <summary>What a part does, one module a job.</summary>
	public class PartModule : MonoBehaviour
	{
	}

	/// <summary>How an engine makes its thrust.</summary>
	public enum EngineType { Generic, Turbine }

	/// <summary>A resource an engine burns.</summary>
	public sealed class Propellant
	{
		/// <summary>The resource's name.</summary>
		public string name;
	}

	/// <summary>An engine: its nozzles, what it burns, and how it runs.</summary>
	public class ModuleEngines : PartModule
	{
		/// <summary>Where its thrust comes out, one transform a nozzle, each facing the way the exhaust goes.</summary>
		public List<Transform> thrustTransforms = new List<Transform>();

		/// <summary>Each nozzle's share of the thrust, by the same index; null for even shares.</summary>
		public List<float> thrustTransformMultipliers;

		/// <summary>How it makes its thrust.</summary>
		public EngineType engineType;

		/// <summary>What it burns.</summary>
		public List<Propellant> propellants = new List<Propellant>();

		/// <summary>Whether it has been lit.</summary>
		public bool EngineIgnited;

		/// <summary>Whether it went out for want of fuel or air.</summary>
		public bool flameout;

		/// <summary>Its thrust now and at most, in kN.</summary>
		public float finalThrust, maxThrust;
	}

	/// <summary>An effect that an engine's exhaust raises from the ground under it.</summary>
	public class ModuleSurfaceFX : PartModule
	{
		/// <summary>The index of the engine's module among its part's modules.</summary>
		public int thrustProviderModuleIndex;

		/// <summary>How strong the effect is at most.</summary>
		public float fxMax;
	}

	/// <summary>A launch pad's effects.</summary>
	public class LaunchPadFX : MonoBehaviour
	{
	}

	/// <summary>A ship.</summary>
	public class Vessel : MonoBehaviour
	{
		/// <summary>Loaded: its parts are in the scene. Packed: it is moved on rails, not flown.</summary>
		public bool loaded, packed;

		/// <summary>Its parts.</summary>
		public List<Part> parts = new List<Part>();

		/// <summary>The body it flies over.</summary>
		public CelestialBody mainBody;

		/// <summary>Its speed over the ground.</summary>
		public Vector3d srf_velocity;
	}

	/// <summary>A planet or moon: round, its centre at a point.</summary>
	public sealed class CelestialBody
	{
		/// <summary>Whether it has air, and oxygen in it.</summary>
		public bool atmosphere, atmosphereContainsOxygen;

		/// <summary>Its centre.</summary>
		public Vector3d position;

		/// <summary>In metres.</summary>
		public double Radius;

		/// <summary>How high a point is over its ground, in metres.</summary>
		public double GetAltitude(Vector3 at) { return ((Vector3d)at - position).magnitude - Radius; }
	}

	/// <summary>The flight scene's ships and body, and its air.</summary>
	public static class FlightGlobals
	{
		/// <summary>The ships in the scene.</summary>
		public static readonly List<Vessel> VesselsLoaded = new List<Vessel>();

		/// <summary>The ship the player flies.</summary>
		public static Vessel ActiveVessel;

		/// <summary>The body the scene is at.</summary>
		public static CelestialBody currentMainBody;

		/// <summary>The air's pressure at a height, in kPa: 101.325 on the ground, less by e every 5600 m, and none above 70 km or on a body without air.</summary>
		public static double getStaticPressure(double altitude, CelestialBody body) { return !body.atmosphere || altitude > 70000 ? 0 : 101.325 * Math.Exp(-altitude / 5600); }

		/// <summary>The air's temperature at a height, in K: 288 on the ground, less by 6.5 a kilometre, to no lower than 216.</summary>
		public static double getExternalTemperature(double altitude, CelestialBody body) { return Math.Max(216, 288 - 0.0065 * altitude); }

		/// <summary>Straight up from a body's centre through a point.</summary>
		public static Vector3 getUpAxis(CelestialBody body, Vector3 at) { Vector3d d = (Vector3d)at - body.position; return new Vector3((float)d.x, (float)d.y, (float)d.z).normalized; }
	}

	/// <summary>The world's clock.</summary>
	public static class Planetarium
	{
		/// <summary>The world's time in seconds: the game's own, in the stand-in.</summary>
		public static double GetUniversalTime() { return Time.time; }
	}

	/// <summary>A point or a direction in doubles, for distances as great as a planet's.</summary>
	public struct Vector3d
	{
		/// <summary>Its three numbers.</summary>
		public double x, y, z;

		/// <summary>A vector of three numbers.</summary>
		public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }

		/// <summary>The length.</summary>
		public double magnitude { get { return Math.Sqrt(x * x + y * y + z * z); } }

		/// <summary>The difference.</summary>
		public static Vector3d operator -(Vector3d a, Vector3d b) { return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z); }

		/// <summary>The same vector in doubles.</summary>
		public static explicit operator Vector3d(Vector3 v) { return new Vector3d(v.x, v.y, v.z); }
	}
}
