/*
 * Tests the smoke plug-in from outside: the constructor starts the game, each test flies a scene
 * built from text arguments, steps frames with MonoBehaviour.Run, and reads what the plug-in
 * produced from Sources.Taken, Trails.Report and the engines' own effects. Fly always leaves the
 * previous scene first, so each returned list holds the exhaust of one scene only. Settings live
 * on the shared Kit page, so Dispose resets every one of them after each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Example;
using Keystone;
using KSP;
using RocketSmoke;
using UnityEngine;
using VolumetricExplosions;
using Xunit;

// The stand-ins' statics are shared, as the game's are.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>The plug-in's jobs, and the rules they rest on, each in a scene that the start builds as the game would.</summary>
	public sealed class SmokeTests : IDisposable
	{
		/// <summary>The page at start, as the kit shows it.</summary>
		private const string Page = @"Rocket Smoke 0.5.0
  Rocket smoke: on
  How much: 1.00
  From solid boosters: 1.00x (advanced)
  From liquid engines: 1.00x (advanced)
  Cloud in damp air: 1.00x (advanced)
  How long it hangs: 1.00
  Hide the game's own smoke: on
  Jets' trails: on
  How thick jets' trails are: 1.00x (advanced)
  The pad's water deluge: on
  How much steam off the pad's water: 1.00x (advanced)
";

		/// <summary>Every setting as at start, put back after each test.</summary>
		private static readonly string[] Defaults = { "on=true", "much=1", "solid=1", "liquid=1", "damp=1", "hangs=1", "hide=true", "trails=true", "trail=1", "deluge=true", "steam=1" };

		/// <summary>The game's start, as each test begins.</summary>
		public SmokeTests() { Game.Load(true); }

		/// <summary>Ends the scene, and puts the settings back.</summary>
		public void Dispose()
		{
			Game.Leave();
			// Each default is a "name=value" pair split at '='. For example, "much=1" sets much to
			// 1, so a test that changes a setting does not leak into the next test.
			foreach (string d in Defaults) Kit.Find("Rocket Smoke").Set(d.Split('=')[0], d.Split('=')[1]);
		}

		/// <summary>The exhaust taken after two seconds of a new scene of the arguments.</summary>
		private static List<Exhaust> Fly(params string[] args)
		{
			// Leaving first means Sources.Taken holds only the new scene's exhaust.
			Game.Leave();
			Game.Fly(args);
			// One hundred frames of 0.02 s make the two seconds.
			MonoBehaviour.Run(100, 0.02f);
			// The list is copied, so later frames or scenes do not change what the caller holds.
			return new List<Exhaust>(Sources.Taken);
		}

		[Fact]
		public void PageIsListedAtStartAndKeptInFlight()
		{
			Mod page = Kit.Find("Rocket Smoke");
			TextWriter was = Console.Out;
			StringWriter shown = new StringWriter();
			Console.SetOut(shown);
			// Console output is restored in finally, so a throwing Show does not swallow the
			// output of later tests.
			try { page.Show(); } finally { Console.SetOut(was); }
			Assert.Equal(Page, shown.ToString());
			Fly("SolidFuel");
			// The same page object must survive the move into flight.
			Assert.Same(page, Kit.Find("Rocket Smoke"));
		}

		[Fact]
		public void EnginesLeaveSmokeBySettings()
		{
			List<Exhaust> once = Fly("SolidFuel", "LiquidFuel+Oxidizer");
			Assert.Equal(2, once.Count);
			// The solid booster's amount is twenty times the liquid engine's amount, since 1 /
			// 0.05 = 20.
			Assert.Equal(1f / 0.05f, once[0].amount / once[1].amount, 3);
			Assert.Equal("2 engines are leaving smoke.", Trails.Report);
			// Doubling much doubles each amount, and doubling hangs doubles how long the smoke
			// lasts.
			List<Exhaust> twice = Fly("SolidFuel", "LiquidFuel+Oxidizer", "much=2", "hangs=2");
			Assert.Equal(2f * once[0].amount, twice[0].amount, 4);
			Assert.Equal(2f * once[1].amount, twice[1].amount, 4);
			Assert.Equal(2f * once[0].lasts, twice[0].lasts, 4);
		}

		[Fact]
		public void GameSmokeIsHiddenAndGivenBack()
		{
			Game.Fly("SolidFuel");
			Game.Engine e = Game.Engines[0];
			// Setting a non-default value first shows that the plug-in gives back the exact value
			// it found, not a fixed one.
			e.Dust.fxMax = 0.7f;
			MonoBehaviour.Run(100, 0.02f);
			Assert.True(e.Smoke.forceRenderingOff);
			Assert.Equal(0f, e.Dust.fxMax);
			e.Module.EngineIgnited = false;
			// After 0.4 s without ignition the game's smoke is still hidden.
			MonoBehaviour.Run(20, 0.02f);
			Assert.True(e.Smoke.forceRenderingOff);
			// By 0.6 s the smoke is shown again and the dust is restored.
			MonoBehaviour.Run(10, 0.02f);
			Assert.False(e.Smoke.forceRenderingOff);
			Assert.Equal(0.7f, e.Dust.fxMax);
			e.Module.EngineIgnited = true;
			Kit.Find("Rocket Smoke").Set("hide", "false");
			// A change to hide takes effect within a single frame.
			MonoBehaviour.Run(1, 0.02f);
			Assert.False(e.Smoke.forceRenderingOff);
			Kit.Find("Rocket Smoke").Set("hide", "true");
			MonoBehaviour.Run(1, 0.02f);
			Assert.True(e.Smoke.forceRenderingOff);
			Game.Leave();
			// Leaving the scene restores the game's smoke and dust, even while the engine is lit.
			Assert.False(e.Smoke.forceRenderingOff);
			Assert.Equal(0.7f, e.Dust.fxMax);
		}

		[Fact]
		public void JetLeavesTrailOnlyHighUp()
		{
			Assert.Single(Fly("height=10000", "jet"));
			// The leading space shows that this sentence follows another sentence in the report.
			Assert.EndsWith(" 1 jet is leaving a trail.", Trails.Report);
			Assert.Empty(Fly("jet"));
			Assert.Empty(Fly("height=10000", "jet", "trails=false"));
		}

		[Fact]
		public void ColdThinAirMakesWhiterLongerSmoke()
		{
			// The height=10000 scene stands for cold thin air.
			Exhaust low = Fly("LiquidFuel+Oxidizer")[0], high = Fly("height=10000", "LiquidFuel+Oxidizer")[0];
			Assert.True(high.shade > low.shade);
			Assert.True(high.lasts > low.lasts);
		}

		[Fact]
		public void DampAirMakesMoreWhiterSmoke()
		{
			// weather=0.95 makes the air damp.
			Exhaust dry = Fly("SolidFuel")[0], damp = Fly("SolidFuel", "weather=0.95")[0];
			Assert.True(damp.shade > dry.shade);
			Assert.True(damp.amount > dry.amount);
		}

		[Fact]
		public void PadWaterBoilsToSteam()
		{
			float plain = Fly("SolidFuel")[0].amount;
			Assert.True(Fly("pad", "SolidFuel")[0].amount > plain);
			Assert.EndsWith(" The pad's water is boiling away under it.", Trails.Report);
			// With steam at zero, or with the deluge off, the amount equals the plain amount
			// exactly.
			Assert.Equal(plain, Fly("pad", "SolidFuel", "steam=0")[0].amount);
			Assert.Equal(plain, Fly("pad", "SolidFuel", "deluge=false")[0].amount);
			Assert.DoesNotContain("boiling", Trails.Report);
		}

		[Fact]
		public void WithoutVolumetricExplosionsNothingIsDrawn()
		{
			// An assembly once loaded stays loaded: the start runs in a process of its own.
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Game).Assembly.Location + "\" --without-volumetric-explosions SolidFuel") { RedirectStandardOutput = true };
			using (Process p = Process.Start(start)) {
				string said = p.StandardOutput.ReadToEnd();
				// Reading all output before waiting keeps a full pipe buffer from blocking the
				// child process.
				p.WaitForExit();
				Assert.Contains("Rocket Smoke needs the Volumetric Explosions mod", said);
				Assert.Contains("SolidFuel: the game's smoke drawn, its surface effect at 1", said);
				Assert.DoesNotContain("hidden", said);
			}
		}

		[Fact]
		public void SmokeOffGivesTheGameItsOwn()
		{
			Fly("SolidFuel");
			Kit.Find("Rocket Smoke").Set("on", "false");
			// Turning smoke off mid-flight drops every exhaust, restores the game's effects and
			// clears the report within one frame.
			MonoBehaviour.Run(1, 0.02f);
			Assert.Empty(Sources.Taken);
			Assert.False(Game.Engines[0].Smoke.forceRenderingOff);
			// The dust's fxMax was not changed in this test, so 1 is the game's own value.
			Assert.Equal(1f, Game.Engines[0].Dust.fxMax);
			Assert.Equal("", Trails.Report);
		}

		[Fact]
		public void FuelIsToldFromPropellants()
		{
			string[] mixes = { "SolidFuel", "LiquidFuel+Oxidizer", "LqdHydrogen+Oxidizer", "LqdMethane+Oxidizer", "XenonGas+ElectricCharge", "LiquidFuel+IntakeAir", "jet", "MonoPropellant" };
			Fuel[] fuels = { Fuel.SolidBooster, Fuel.LiquidFuel, Fuel.LqdHydrogen, Fuel.Methane, Fuel.Xenon, Fuel.IntAir, Fuel.None, Fuel.None };
			Game.Fly(mixes);
			// The two arrays match by index, so jet and MonoPropellant both give None, while
			// LiquidFuel with IntakeAir gives IntAir.
			for (int i = 0; i < mixes.Length; i++) Assert.Equal(fuels[i], Engines.Burns(Game.Engines[i].Module, null));
		}

		[Fact]
		public void RunningIsShareOfThrustWhileLit()
		{
			// At half throttle, running is 0.5.
			Assert.Equal(0.5f, Fly("SolidFuel", "throttle=0.5")[0].running);
			ModuleEngines module = Game.Engines[0].Module;
			// A flameout, or an engine that is not ignited, gives zero whatever the throttle.
			module.flameout = true;
			Assert.Equal(0f, Engines.Running(module));
			module.flameout = false;
			module.EngineIgnited = false;
			Assert.Equal(0f, Engines.Running(module));
		}

		[Fact]
		public void MouthIsMeasuredInItsBellElseGuessed()
		{
			Exhaust measured = Fly("SolidFuel")[0];
			Assert.Equal(0.6f, measured.nozzle, 4);
			// The measured mouth's rim height is checked against the guessed one below.
			Assert.Equal(68f, (float)measured.rim.y, 3);
			ModuleEngines module = Game.Engines[0].Module;
			Transform nozzle = module.thrustTransforms[0], other = new GameObject("other").transform;
			other.position = nozzle.position;
			// The game's smoke round the nozzle is no bell; two nozzles in one bell share it.
			Game.Engines[0].Smoke.bounds = new Bounds(nozzle.position, new Vector3(0.8f, 0.8f, 0.8f));
			float radius = 0f, rim = 0f;
			// With two nozzles in one bell, each nozzle takes half of the mouth's area, so the
			// radius is 0.6 / √2 ≈ 0.424.
			Assert.True(Engines.Mouth(module.GetComponent<Part>(), nozzle, new[] { nozzle, other }, 0.5f, ref radius, ref rim, false));
			Assert.Equal(0.6f / Mathf.Sqrt(2f), radius, 4);
			// With one nozzle and 0.1, no mouth is found and Mouth returns false.
			Assert.False(Engines.Mouth(module.GetComponent<Part>(), nozzle, new[] { nozzle }, 0.1f, ref radius, ref rim, false));
			Game.Leave();
			Game.Fly("SolidFuel");
			// Destroying the bell renderer leaves nothing to measure, so the nozzle size falls
			// back to Engines.Guess.
			UnityEngine.Object.Destroy(Array.Find(Game.Engines[0].Module.GetComponentsInChildren<Renderer>(true), r => r.name == "bell"));
			MonoBehaviour.Run(100, 0.02f);
			Assert.Equal(Engines.Guess(Game.Engines[0].Module, 1f), Sources.Taken[0].nozzle, 4);
			// The guessed rim sits 1.5 higher than the measured rim of 68.
			Assert.Equal(69.5f, (float)Sources.Taken[0].rim.y, 3);
		}
	}
}
