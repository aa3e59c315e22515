/*
 * Builds the mod's settings page once and keeps it and its controls in static fields, so every
 * caller reads the same settings. Setup registers a toggle or slider for each setting in a fixed
 * order. The Fine calls between them mark the runs that follow as advanced or simple. Times gives
 * a slider's value as a factor, and 1 for a slider that was never made. Of and Water are fixed
 * per-fuel tables. Each fuel the switches do not name falls to a default that makes no smoke and
 * holds no water.
 */
using System;
using System.Runtime.CompilerServices;
using Keystone;

namespace RocketSmoke
{
	/// <summary>The kit settings page this mod keeps: built once, here, and never rebuilt.</summary>
	internal static class Smoke
	{
		public const string Version = "0.5.0";

		/// <summary>
		/// Null until the first Setup; afterwards it is the page the kit returned for "Rocket
		/// Smoke".
		/// </summary>
		public static Mod Page;

		public static Toggle On;
		public static Toggle Hide;
		public static Toggle Trails;
		public static Toggle Deluge;
		public static Slider Much;
		public static Slider Hangs;
		public static Slider SolidMuch;
		public static Slider LiquidMuch;
		public static Slider DampMuch;
		public static Slider SteamMuch;
		public static Slider TrailMuch;

		/// <summary>1, or the setting's.</summary>
		public static float Times(Slider slider) { return slider == null ? 1f : (float)slider; }

		/// <summary>Marks the settings that follow as advanced or simple, where the kit can.</summary>
		private static void Fine(bool fine) { try { if (fine) Advanced(Page); else Simple(Page); } catch (Exception) { } }
		/// <summary>
		/// Kept out of line so that a kit without Advanced fails when this small method is reached
		/// inside Fine's try, not when Fine itself is compiled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] private static void Advanced(Mod page) { page.Advanced(); }
		[MethodImpl(MethodImplOptions.NoInlining)] private static void Simple(Mod page) { page.Simple(); }

		/// <summary>
		/// Reads Hangs, so it can only run once that slider exists.
		/// </summary>
		private static void Faster() { Page.Faster(Hangs, "0.6"); }

		public static void Setup()
		{
			// A second call returns here while the kit still finds this same page under the name;
			// if the page is missing or is another object, the whole page is registered again.
			if (Page != null && Kit.Find("Rocket Smoke") == Page) return;
			Page = Kit.Register("Rocket Smoke", Version, "The smoke of a rocket's engines as real smoke: it rolls out over the pad, takes the light, leans with the wind, and hangs where the rocket has been.");
			On = Page.Toggle("on", "Rocket smoke", true, "Off: the smoke the game draws.");
			Much = Page.Slider("much", "How much", 1f, 0.3f, 2.5f, "", 2, "How much smoke the engines make.");
			// Fine(true) before a setting and Fine(false) after it bracket the advanced ones:
			// SolidMuch, LiquidMuch and DampMuch here, then TrailMuch and SteamMuch.
			Fine(true);
			SolidMuch = Page.Slider("solid", "From solid boosters", 1f, 0f, 3f, "x", 2, "How much smoke a solid booster makes, against as installed (thick, white, and it stays): 0, none.");
			LiquidMuch = Page.Slider("liquid", "From liquid engines", 1f, 0f, 3f, "x", 2, "How much smoke every other rocket engine makes, against as installed (kerosene's thin grey-brown, hydrogen's little white steam, the brown haze of fuels that keep): 0, none.");
			DampMuch = Page.Slider("damp", "Cloud in damp air", 1f, 0f, 3f, "x", 2, "How much more of a white cloud the exhaust is where the air is nearly saturated (the weather mod's, through Volumetric Explosions), for the water in it: 0, none.");
			Fine(false);
			Hangs = Page.Slider("hangs", "How long it hangs", 1f, 0.3f, 3f, "", 2, "How long the smoke stays in the air. Longer costs more: there is more of it at once.");
			// Any failure of Faster is swallowed, and the page goes on being built.
			try { Faster(); } catch (Exception) { }
			Hide = Page.Toggle("hide", "Hide the game's own smoke", true, "While an engine's smoke is drawn by this mod, the smoke the game draws for it is hidden.");
			Trails = Page.Toggle("trails", "Jets' trails", true, "High up, where the air is cold enough, a jet leaves a white trail of ice behind it, which lingers where the air is damp (with the Natural Weather mod, as the weather says).");
			Fine(true);
			TrailMuch = Page.Slider("trail", "How thick jets' trails are", 1f, 0f, 3f, "x", 2, "How thick a jet's white trail of ice is, against as installed: 0, none.");
			Fine(false);
			Deluge = Page.Toggle("deluge", "The pad's water deluge", true, "As at real launch pads, water is poured under a rocket lifting off, and its flame boils it away: the white billows round a launch are mostly that steam.");
			Fine(true);
			SteamMuch = Page.Slider("steam", "How much steam off the pad's water", 1f, 0f, 3f, "x", 2, "How much steam the deluge's water boils into under a rocket lifting off, against as installed: 0, none (the water is left out).");
			Fine(false);
		}

		/// <summary>
		/// Every line is logged under the mod's name.
		/// </summary>
		public static void Log(string text) { Kit.Log("Rocket Smoke", text); }

		/// <summary>What an engine of a fuel puts into its exhaust, against as installed: the amount of smoke (1: a solid booster's), how light, how warm, and how long it lasts (0: not a burning fuel); and the kind of particle drawn for it.</summary>
		public static void Of(Fuel fuel, out float amount, out float shade, out float warm, out float lasts, out int tint)
		{
			switch (fuel) {
				// A lasts of 0 marks a fuel that does not burn, and the amount of 0 lets callers
				// that skip non-positive amounts drop it.
				default: amount = 0f; shade = 0.5f; warm = 0f; lasts = 0f; tint = 0; break;
				case Fuel.SolidBooster: amount = 1f; shade = 0.82f; warm = 0.06f; lasts = 16f; tint = 1; break;
				// Amounts are relative to a solid booster's 1: liquid fuel makes 0.05, a twentieth
				// of a booster's smoke.
				case Fuel.LiquidFuel: amount = 0.05f; shade = 0.42f; warm = 0.3f; lasts = 9f; tint = 0; break;
				case Fuel.LqdHydrogen: amount = 0.01f; shade = 0.85f; warm = 0f; lasts = 5f; tint = 4; break;
				case Fuel.Methane: amount = 0.02f; shade = 0.6f; warm = 0.1f; lasts = 5f; tint = 4; break;
				case Fuel.IntAir: amount = 0.05f; shade = 0.38f; warm = 0.6f; lasts = 6f; tint = 2; break;
				case Fuel.Xenon: amount = 0.02f; shade = 0.8f; warm = 0f; lasts = 3f; tint = 2; break;
			}
		}

		/// <summary>How much of a fuel's exhaust is water, as a share of what it puts in the air.</summary>
		public static float Water(Fuel fuel)
		{
			switch (fuel) {
				// A solid booster's share is 1, so its water equals its whole amount, while liquid
				// fuel's 0.24 is nearly five times its 0.05 smoke.
				case Fuel.SolidBooster: return 1f;
				case Fuel.LiquidFuel: return 0.24f;
				case Fuel.LqdHydrogen: return 0.13f;
				case Fuel.Methane: return 0.12f;
				case Fuel.IntAir: return 0.14f;
				case Fuel.Xenon: return 0.06f;
				default: return 0f;
			}
		}
	}
}
