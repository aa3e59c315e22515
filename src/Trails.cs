using System;
using System.Collections.Generic;
using System.Reflection;
using KSP;
using UnityEngine;
using Keystone;
using VolumetricExplosions;

namespace RocketSmoke
{
	/// <summary>The smoke of the engines as smoke: every running rocket engine's exhaust, drawn as a volume that rolls out and hangs in the air, against the settings.</summary>
	[KSPAddon(KSPAddon.Startup.Flight, false)]
	public sealed class Trails : MonoBehaviour
	{
		/// <summary>What is done here.</summary>
		public static string Report = "";
		/// <summary>Why nothing is wanted, if it is so.</summary>
		public static string Why = "";

		/// <summary>Whether the feed can say how damp the air is; false once asking it failed.</summary>
		private static bool damp = true;

		/// <summary>
		/// Nozzles, Rims and Radii go by the same index, as do Dust and DustWas. Seen is when the
		/// feed last took this engine's smoke.
		/// </summary>
		private sealed class Engine
		{
			public ModuleEngines Module;
			public Part Part;
			public Fuel Fuel;
			public bool Jet;
			public bool Measured;
			public float Seen;
			public bool Hid;
			public readonly List<Transform> Nozzles = new List<Transform>();
			public readonly List<float> Rims = new List<float>();
			public readonly List<float> Radii = new List<float>();
			public readonly List<Renderer> Hidden = new List<Renderer>();
			public readonly List<ModuleSurfaceFX> Dust = new List<ModuleSurfaceFX>();
			public readonly List<float> DustWas = new List<float>();
		}

		private readonly List<Engine> engines = new List<Engine>();
		/// <summary>
		/// Every engine module looked at, wanted or not, so Find passes over it next time; one
		/// without thrust transforms is not added and is looked at again.
		/// </summary>
		private readonly HashSet<ModuleEngines> known = new HashSet<ModuleEngines>();
		private float lookAt;
		private int smoking;
		private bool hooked;
		private bool broken;
		private int deluged;
		/// <summary>The launch pads of the scene, looked for once a while: a rocket's flame on the water of one makes steam.</summary>
		private readonly List<BoxCollider> pads = new List<BoxCollider>();
		private Vessel padsFor;
		private float padsAt;

		/// <summary>
		/// Setup again here: it does nothing while the kit still holds the page.
		/// </summary>
		void Awake() { Smoke.Setup(); Smoke.Page.Panel = Panel; }

		void Start()
		{
			// Where Volumetric Explosions is not installed, the game's own smoke is left, and there is nothing for this mod to do.
			if (!Installed()) {
				Why = "Rocket Smoke needs the Volumetric Explosions mod (0.4 or later), which is not installed: the game's own smoke is left.";
				Smoke.Log(Why);
				return;
			}
			// A feed without the hook throws here; hooked stays false, so nothing is asked and
			// Unhook is never tried.
			try { Feed.Hook(Asked); hooked = true; } catch (Exception e) { Why = "Rocket Smoke needs Volumetric Explosions 0.4 or later: the one installed is older (" + e.GetType().Name + ").";  Smoke.Log(Why); }
			if (hooked) try { AskAhead(); } catch (Exception) { }
		}

		/// <summary>Asks that the engines be measured ahead.</summary>
		private static void AskAhead()
		{
			Engines.MeasureAhead = true;
		}

		/// <summary>Whether a copy of the Volumetric Explosions mod's assembly is in the loaded ones.</summary>
		private static bool Installed()
		{
			// Looked up by name without throwing, so this mod loads whether Volumetric Explosions
			// is there or not.
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) if (a.GetType("VolumetricExplosions.Sources", false) != null) return true;
			return false;
		}

		void OnDestroy()
		{
			if (hooked) try { Feed.Unhook(Asked); } catch (Exception) { }
			// Otherwise the renderers hidden for an engine stay off, and its surface effects stay
			// at 0, after the scene.
			foreach (Engine e in engines) Show(e, "this mod stopped");
			engines.Clear();
			// Only where the page still shows this scene's panel.
			if (Smoke.Page != null && Smoke.Page.Panel == (Action)Panel) Smoke.Page.Panel = null;
		}

		/// <summary>The mod's own panel within its page: what it is doing.</summary>
		private void Panel() { GUILayout.Label(Why.Length > 0 ? Why : Report, Host.Small); }

		/// <summary>Gives an engine back the game's own smoke: the renderers hidden for it are shown again, and its surface effects get their strength back.</summary>
		private static void Show(Engine e, string why)
		{
			foreach (Renderer r in e.Hidden) if (r != null) {
				ParticleSystem p = r.GetComponent<ParticleSystem>();
				// The system went on running while hidden; clearing it keeps a backlog from
				// showing all at once. False: this system only, not its children.
				if (p != null) p.Clear(false);
				r.forceRenderingOff = false;
			}
			e.Hidden.Clear();
			// The saved strength goes back, index for index.
			for (int i = 0; i < e.Dust.Count; i++) if (e.Dust[i] != null) e.Dust[i].fxMax = e.DustWas[i];
			e.Dust.Clear();
			e.DustWas.Clear();
			e.Hid = false;
		}

		/// <summary>Hides the game's own smoke for an engine: the SurfaceFX modules whose thrustProviderModuleIndex is the engine's module index, and the particle renderers under the part with smoke in their names.</summary>
		private static void HideTheirs(Engine e)
		{
			e.Hid = true;
			int me = e.Part.Modules.IndexOf(e.Module);
			foreach (ModuleSurfaceFX fx in e.Part.FindModulesImplementing<ModuleSurfaceFX>())
				if (fx != null && fx.thrustProviderModuleIndex == me) {
					e.Dust.Add(fx);
					e.DustWas.Add(fx.fxMax);
					fx.fxMax = 0f;
				}
			foreach (ParticleSystemRenderer psr in e.Part.GetComponentsInChildren<ParticleSystemRenderer>(true)) {
				// Renderers already off, by the game or for another engine on the same part, are
				// passed over, so Show never turns on what it did not turn off.
				if (psr == null || psr.forceRenderingOff) continue;
				// Smoke means smoke in a name from the renderer up to the part; the rest is left.
				bool smoke = false;
				// The walk stops below the part's own transform, so the part's name does not
				// count.
				for (Transform t = psr.transform; t != null && t != e.Part.transform; t = t.parent)
					if (t.name.IndexOf("smoke", StringComparison.OrdinalIgnoreCase) >= 0) { smoke = true; break; }
				if (!smoke) continue;
				psr.forceRenderingOff = true;
				e.Hidden.Add(psr);
			}
		}

		private void Find()
		{
			foreach (Vessel v in FlightGlobals.VesselsLoaded) {
				if (v == null || !v.loaded) continue;
				foreach (Part p in v.parts) {
					if (p == null || p.Modules == null) continue;
					for (int i = 0; i < p.Modules.Count; i++) {
						ModuleEngines module = p.Modules[i] as ModuleEngines;
						if (module == null || known.Contains(module) || module.thrustTransforms == null || module.thrustTransforms.Count == 0) continue;
						known.Add(module);
						Fuel fuel = Engines.Burns(module, p.partInfo != null ? p.partInfo.name : null);
						float amount; bool nonrocket;
						float shade, warm, lasts; int tint;
						Smoke.Of(fuel, out amount, out shade, out warm, out lasts, out tint);
						nonrocket = fuel == Fuel.None && Breathes(module);
						if (amount <= 0f && !nonrocket) continue;
						engines.Add(new Engine { Module = module, Part = p, Fuel = fuel, Jet = nonrocket });
						if (Engines.MeasureAhead) Measure(engines[engines.Count - 1]);
					}
				}
			}
			// An engine whose module, part or ship is gone or unloaded gives the game's smoke back
			// and leaves known, so it is found again if it loads once more.
			engines.RemoveAll(e => {
				if (e.Module != null && e.Part != null && e.Part.vessel != null && e.Part.vessel.loaded) return false;
				Show(e, "gone");
				if (e.Module != null) known.Remove(e.Module);
				return true;
			});
			known.RemoveWhere(m => m == null);
		}

		/// <summary>Whether an engine breathes air: a turbine, or one that burns intake air.</summary>
		private static bool Breathes(ModuleEngines module)
		{
			if (module.engineType == EngineType.Turbine) return true;
			foreach (Propellant p in module.propellants) if (p.name == "IntakeAir" || p.name == "IntakeAtm") return true;
			return false;
		}

		/// <summary>Whether a jet leaves a trail of ice at a point: where the air is cold enough for ice to form, more so where it is damp; its thickness 0.35..1 and how long it lasts (seconds), or false.</summary>
		private static bool Contrail(Vessel v, Vector3 at, out float thick, out float lasts)
		{
			thick = 0f;
			lasts = 0f;
			CelestialBody body = v.mainBody;
			if (body == null || !body.atmosphere || !body.atmosphereContainsOxygen) return false;
			double alt = body.GetAltitude(at);
			double pressure = FlightGlobals.getStaticPressure(alt, body);
			// Below 1 on the game's static pressure, the air is too thin for a trail.
			if (pressure < 1) return false;
			float t = (float)FlightGlobals.getExternalTemperature(alt, body);
			float damp = Trails.damp ? DampAt(at) : -1f;
			// With no reading, the air counts as 0.4 damp.
			if (damp < 0f) damp = 0.4f;
			// The warmest air that still makes a trail, from the pressure, and 4 lower in dry air.
			// At pressure 25 and damp 0.4: ln 0.334, limit about 227.5. The floor of 0.02 keeps
			// the log finite at the lowest pressures.
			float ln = Mathf.Log(Mathf.Max(1.45f * (float)pressure / 25f - 0.053f, 0.02f));
			float limit = 226.69f + 9.43f * ln + 0.72f * ln * ln - 4f * (1f - Mathf.Clamp01(damp));
			if (t > limit) return false;
			float water = damp * (1f + 0.012f * (273.15f - t));
			// 0.8 to 6 s below water 1, and 25 to 55 s from 1, reaching 55 at 1.2. At damp 0.4 and
			// 223: water 0.64, about 2.9 s.
			lasts = water >= 1f ? Mathf.Lerp(25f, 55f, Mathf.Clamp01((water - 1f) * 5f)) : Mathf.Lerp(0.8f, 6f, Mathf.Clamp01((water - 0.4f) * 1.7f));
			// 0.35 just at the limit, full at 8 below it.
			thick = Mathf.Lerp(0.35f, 1f, Mathf.Clamp01((limit - t) / 8f));
			return true;
		}

		/// <summary>How much an engine's exhaust freezes to a white cloud at a point: where the air is cold or thin, weighted by the fuel.</summary>
		private static float Frozen(Vessel v, Vector3 at, Fuel fuel)
		{
			CelestialBody body = v.mainBody;
			if (body == null || !body.atmosphere) return 0f;
			double alt = body.GetAltitude(at);
			float t = (float)FlightGlobals.getExternalTemperature(alt, body);
			float pressure = (float)FlightGlobals.getStaticPressure(alt, body);
			float weight;
			switch (fuel) {
				case Fuel.SolidBooster: weight = 0.35f; break;
				case Fuel.LiquidFuel: weight = 0.5f; break;
				case Fuel.LqdHydrogen: weight = 1f; break;
				case Fuel.Methane: weight = 0.67f; break;
				case Fuel.Xenon: weight = 0.3f; break;
				case Fuel.IntAir: weight = 0.35f; break;
				default: weight = 0f; break;
			}
			// cold: 0 at 248, full at 228. high: 0 at pressure 2, full at 0.3. The stronger
			// counts.
			float cold = Mathf.Clamp01((248f - t) / 20f);
			float high = Mathf.InverseLerp(2f, 0.3f, pressure);
			return weight * Mathf.Max(cold, high);
		}

		/// <summary>The level of cloud at a point (0: none), asked of the feed with the world's time; -1 where the feed cannot say.</summary>
		private static float DampAt(Vector3 at)
		{
			// One failure turns damp off for the rest of the game, being static, so the feed is
			// not asked again.
			try { return Feed.Damp(at, Planetarium.GetUniversalTime()); } catch (Exception) { damp = false; return -1f; }
		}

		/// <summary>The smoke the engines are given to draw this frame: for every running, unpacked engine, a volume of it, with the game's own smoke hidden for it while there is smoke.</summary>
		private void Asked()
		{
			if (broken) return;
			bool wanted = Smoke.On != null && (bool)Smoke.On && Feed.Ready();
			float now = Time.time;
			if (!wanted) {
				foreach (Engine e in engines) if (e.Hid) Show(e, "not wanted");
				smoking = 0;
				Report = (bool)Smoke.On ? "Volumetric Explosions cannot draw smoke as a volume here: the game's own smoke is left." : "";
				return;
			}
			// Find runs at most once a real second.
			if (Time.realtimeSinceStartup > lookAt) { Find(); lookAt = Time.realtimeSinceStartup + 1f; }
			float much = (float)Smoke.Much, hangs = (float)Smoke.Hangs;
			int smoked = 0, trailed = 0;
			deluged = 0;
			// Looked for again when the active ship changes, and, while none is found, every 3 s
			// in the scene's first 30 s.
			if (padsFor != FlightGlobals.ActiveVessel || (pads.Count == 0 && Time.timeSinceLevelLoad < 30f && Time.realtimeSinceStartup > padsAt)) {
				LookForPads();
				padsFor = FlightGlobals.ActiveVessel;
				padsAt = Time.realtimeSinceStartup + 3f;
			}
			foreach (Engine e in engines) {
				if (e.Module == null || e.Part == null) continue;
				float running = Engines.Running(e.Module);
				Vessel v = e.Part.vessel;
				if (running <= 0.02f || v == null || v.packed) {
					// Half a second's grace, so a short dip in thrust does not flicker the game's
					// smoke back on.
					if (e.Hid && now - e.Seen > 0.5f) Show(e, running <= 0.02f ? "stopped" : v == null ? "no ship" : "packed");
					continue;
				}
				// Measured once; a nozzle destroyed after that keeps the engine from drawing.
				if (!e.Measured) Measure(e);
				if (e.Nozzles.Count == 0) continue;
				Vector3 rim = Vector3.zero, along = Vector3.zero;
				float area = 0f, span = 0f;
				bool live = true;
				foreach (Transform t in e.Nozzles) if (t == null) live = false;
				if (!live) continue;
				for (int k = 0; k < e.Nozzles.Count; k++) {
					Transform t = e.Nozzles[k];
					rim += t.position + t.forward * e.Rims[k];
					along += t.forward;
					// Radii squared and summed: Sqrt(area) is the radius of one nozzle as big as
					// all of them, two of 1 giving 1.41.
					area += e.Radii[k] * e.Radii[k];
					span += e.Radii[k];
				}
				rim /= e.Nozzles.Count;
				span /= e.Nozzles.Count;
				// Nozzles facing opposite ways sum to about nothing; the first one's facing is
				// used then.
				along = along.sqrMagnitude > 1e-6f ? along.normalized : e.Nozzles[0].forward;
				if (e.Jet) {
					// A jet leaves no smoke, only a trail of ice where the air is cold enough.
					float thick, lasts;
					if (Smoke.Trails != null && (bool)Smoke.Trails && Contrail(v, rim, out thick, out lasts)
						&& Feed.Burning((int)e.Part.flightID * 31 + e.Module.GetInstanceID() % 31 + 7, rim, along, v.srf_velocity, 0.5f * Mathf.Sqrt(area), Mathf.Max(30f, 40f * span), running, 0.13f * thick * running * much * Smoke.Times(Smoke.TrailMuch), 0.97f, 0f, lasts * hangs, 4, v.transform))
						trailed++;
					continue;
				}
				float amount, shade, warm, lastsRaw;
				int tint;
				Smoke.Of(e.Fuel, out amount, out shade, out warm, out lastsRaw, out tint);
				// Solid boosters and the other engines each have their own setting.
				float muchNow = Smoke.Times(e.Fuel == Fuel.SolidBooster ? Smoke.SolidMuch : Smoke.LiquidMuch);
				float water = Smoke.Water(e.Fuel) * muchNow;
				amount *= muchNow;
				// Where the air is cold or thin, the exhaust's water freezes to a white, lasting cloud.
				float frozen = Frozen(v, rim, e.Fuel);
				if (frozen > 0f) {
					// The amount moves toward the water, raised by the cold, as far as frozen:
					// liquid fuel at frozen 1 goes from 0.05 to 0.24 × 3.5 = 0.84.
					amount += (water * (1f + 2.5f * frozen) - amount) * frozen;
					shade = Mathf.Lerp(shade, 0.96f, frozen);
					warm *= 1f - frozen;
					lastsRaw *= 1f + frozen;
				}
				// Where the air is nearly saturated, the exhaust's water makes it a white cloud.
				float cloud = Wetted(rim, e.Fuel) * (1f - frozen) * Smoke.Times(Smoke.DampMuch);
				float wetness = Mathf.Min(cloud, 1f);
				if (cloud > 0.01f) {
					amount += (water * (1f + 1.6f * cloud) * (1f + 2.5f * frozen) - amount) * wetness;
					shade = Mathf.Lerp(shade, 0.93f, wetness);
					warm *= 1f - 0.6f * wetness;
					lastsRaw *= 1f + 1.2f * wetness;
				}
				// As where a rocket lifts off at a real launch pad: the water under it boils away in its flame.
				float flood = Smoke.Deluge != null && (bool)Smoke.Deluge ? Deluge(rim, along) * running * Smoke.Times(Smoke.SteamMuch) : 0f;
				if (flood > 0.01f) {
					float air = damp ? DampAt(rim) : -1f;
					if (air < 0f) air = 0.7f;
					float mix = 0.85f * flood;
					// Shade, warmth and life are blended by the steam's share of the whole; amount
					// + mix is above 0, since flood is over 0.01.
					shade = Mathf.Lerp(shade, 0.95f, mix / (amount + mix));
					warm *= amount / (amount + mix);
					// Steam lasts 16 s in air at 0.4 or drier, and 36 s at 0.95 or damper.
					lastsRaw = Mathf.Lerp(lastsRaw, Mathf.Lerp(16f, 36f, Mathf.Clamp01((air - 0.4f) / 0.55f)), mix / (amount + mix));
					amount += mix;
					deluged++;
				}
				// The flame is 0.3 of its length at no thrust, 0.65 at a quarter, and full at
				// full.
				if (Feed.Burning((int)e.Part.flightID * 31 + e.Module.GetInstanceID() % 31, rim, along, v.srf_velocity, Mathf.Sqrt(area), Engines.Flame(e.Fuel, span) * (0.3f + 0.7f * Mathf.Sqrt(running)), running, amount * much, shade, warm, lastsRaw * hangs, tint, v.transform)) {
					smoked++;
					e.Seen = now;
					// While the feed takes the smoke, the Hide setting is followed as it stands
					// now.
					if ((bool)Smoke.Hide && !e.Hid) HideTheirs(e);
					else if (!(bool)Smoke.Hide && e.Hid) Show(e, "hiding off");
				} else if (e.Hid && now - e.Seen > 0.5f) Show(e, "not taken");
			}
			smoking = smoked;
			Report =
				(smoked > 0 ? smoked.ToString() + (smoked == 1 ? " engine is" : " engines are") + " leaving smoke." : (engines.Count > 0 ? "No engine is running where there is air to hold smoke." : "No rocket engine here.")) +
				(deluged > 0 ? " The pad's water is boiling away under " + (deluged == 1 ? "it." : deluged.ToString() + " of them.") : "") +
				(trailed > 0 ? " " + trailed.ToString() + (trailed == 1 ? " jet is" : " jets are") + " leaving a trail." : "");
		}

		/// <summary>How much the air at a point is cloud, weighted by the fuel: where the air is nearly saturated, the exhaust holds cloud.</summary>
		private float Wetted(Vector3 at, Fuel fuel)
		{
			if (!damp) return 0f;
			float level = DampAt(at);
			if (level < 0f) return 0f;
			float weight;
			switch (fuel) {
				case Fuel.SolidBooster: weight = 0.35f; break;
				case Fuel.LiquidFuel: weight = 0.5f; break;
				case Fuel.LqdHydrogen: weight = 1f; break;
				case Fuel.Methane: weight = 0.67f; break;
				case Fuel.Xenon: weight = 0.3f; break;
				case Fuel.IntAir: weight = 0.35f; break;
				default: weight = 0f; break;
			}
			// None below level 0.78, full at 0.98.
			return weight * Mathf.SmoothStep(0f, 1f, (level - 0.78f) / 0.2f);
		}

		/// <summary>Finds the scene's launch pads by their effects' box colliders.</summary>
		private void LookForPads()
		{
			pads.Clear();
			foreach (LaunchPadFX fx in UnityEngine.Object.FindObjectsOfType<LaunchPadFX>()) {
				BoxCollider box = fx != null ? fx.GetComponent<BoxCollider>() : null;
				if (box != null) pads.Add(box);
			}
		}

		/// <summary>How much a pad's water is in an engine's exhaust: the exhaust pointing down on a pad within 160 m, its line meeting the pad's level over the pad, and the rim no more than about 25 m above it before it fades. 0..1.</summary>
		private float Deluge(Vector3 rim, Vector3 along)
		{
			float best = 0f;
			foreach (BoxCollider box in pads) {
				if (box == null) continue;
				Transform t = box.transform;
				Vector3 top = t.TransformPoint(box.center);
				if ((top - rim).sqrMagnitude > 160f * 160f) continue;
				Vector3 up = FlightGlobals.getUpAxis(FlightGlobals.currentMainBody, top);
				float down = -Vector3.Dot(along, up);
				// Exhaust more than about 70° from straight down makes no steam.
				if (down < 0.35f) continue;
				// The distance along the exhaust from the rim to the pad's level; down of at least
				// 0.35 keeps it finite.
				float drop = Vector3.Dot(rim - top, up) / down;
				if (drop < -2f || drop > 90f) continue;
				Vector3 swing = rim + along * drop - top;
				float side = (swing - up * Vector3.Dot(swing, up)).magnitude;
				Vector3 size = Vector3.Scale(box.size, t.lossyScale);
				// Half the pad's wider side plus 12 m, the water fading over 10 m past that: a 40
				// m pad gives 32 m.
				float edge = 0.5f * Mathf.Max(Mathf.Abs(size.x), Mathf.Abs(size.z)) + 12f;
				float over = 1f - Mathf.SmoothStep(0f, 1f, (side - edge) / 10f);
				// Full to 25 m along the exhaust, none at 70.
				float toward = 1f - Mathf.SmoothStep(0f, 1f, (drop - 25f) / 45f);
				best = Mathf.Max(best, over * toward);
			}
			return best;
		}

		/// <summary>Works out where each of the engine's active nozzles is and how wide it is, from its thrust transforms; where that fails, a guess from the engine's share of thrust.</summary>
		private static void Measure(Engine e)
		{
			e.Measured = true;
			IList<Transform> list = e.Module.thrustTransforms;
			for (int i = 0; i < list.Count; i++) {
				Transform t = list[i];
				// Inactive nozzles are left out; an engine with none stays measured and is passed
				// over.
				if (t == null || !t.gameObject.activeInHierarchy) continue;
				// Without multipliers, each nozzle has an even share.
				float share = e.Module.thrustTransformMultipliers != null && i < e.Module.thrustTransformMultipliers.Count ? e.Module.thrustTransformMultipliers[i] : (1f / list.Count);
				float guess = Engines.Guess(e.Module, share), radius = guess, rim = 0f;
				try {
					if (!Engines.Mouth(e.Part, t, list, guess, ref radius, ref rim, false)) { radius = guess; rim = 0f; }
				} catch (Exception) { radius = guess; rim = 0f; }
				e.Nozzles.Add(t);
				e.Radii.Add(radius);
				e.Rims.Add(rim);
			}
		}
	}

	/// <summary>Volumetric Explosions' feed (VolumetricExplosions.Sources): the hook through which it asks for smoke, and the exhaust handed to it.</summary>
	internal static class Feed
	{
		public static void Hook(Action asked) { Sources.Asked += asked; }

		public static void Unhook(Action asked) { Sources.Asked -= asked; }

		public static bool Ready() { return Sources.Ready; }

		/// <summary>The level of cloud over a point at a world time, or -1 where the feed has none.</summary>
		public static float Damp(Vector3 at, double ut) { Func<Vector3d, double, float> f = Sources.Damp; return f == null ? -1f : Mathf.Clamp01(f((Vector3d)at, ut)); }

		public static bool Burning(int id, Vector3 rim, Vector3 along, Vector3d going, float nozzle, float flame, float running, float amount, float shade, float warm, float lasts, int tint, Transform ship)
		{
			Exhaust e = new Exhaust();
			e.id = id; e.rim = (Vector3d)rim; e.along = (Vector3d)along; e.going = going;
			e.nozzle = nozzle; e.flame = flame; e.running = running;
			e.amount = amount; e.shade = shade; e.warm = warm; e.lasts = lasts;
			e.tint = tint; e.rides = ship;
			return Sources.Burning(ref e);
		}
	}
}
