using KSP;
using UnityEngine;

namespace RocketSmoke
{
	/// <summary>Lists the mod's page at start.</summary>
	[KSPAddon(KSPAddon.Startup.Instantly, true)]
	public sealed class SmokeAtStart : MonoBehaviour
	{
		/// <summary>
		/// So the page is listed before any flight; nothing stays behind.
		/// </summary>
		void Awake() { Smoke.Setup(); Destroy(this.gameObject); }
	}
}
