/*
 * Tracks up to three pearls, each storing how many hits it has survived, and draws them as
 * particles circling the card while it is on the board. When a player's card dies, each pearl
 * becomes a copy in hand of the card named by "PearlSpewerOverride", with health added equal to
 * its count. The texture is loaded once and shared by all instances. The particle system is built
 * on the first frame that has pearls, and a failed build is not tried again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BepInEx;
using HarmonyLib;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Helpers;

namespace FTN
{
	// Gathers a pearl each time it is hurt, the older ones growing tougher; when it dies, each pearl becomes a card in hand.
	public class PearlSpewer : SpecialCardBehaviour
	{
		public static SpecialTriggeredAbility ability;

		const int MaxPearls = 3;
		static Texture2D pearlTex;
		const float PearlSize = 0.18f;

		ParticleSystem system;
		/// <summary>
		/// Set when creation returns null, so the build is not retried every frame.
		/// </summary>
		bool noSystem;
		/// <summary>
		/// Index 0 is the oldest pearl; each value counts the hits taken after it was gained.
		/// </summary>
		readonly List<int> pearls = new List<int>();
		/// <summary>
		/// Reused every frame; its size matches the pearl cap.
		/// </summary>
		readonly ParticleSystem.Particle[] buffer = new ParticleSystem.Particle[MaxPearls];

		public static void Init() { ability = SpecialTriggeredAbilityManager.Add("FTN", "PearlSpewer", typeof(PearlSpewer)).Id; }

		public override void ManagedUpdate()
		{
			if (pearls.Count > 0 && base.PlayableCard != null && base.PlayableCard.OnBoard && !base.PlayableCard.Dead)
			{
				if (system == null && !noSystem)
				{
					system = Particles.Create(base.PlayableCard, pearlTex ?? (pearlTex = LoadTexture()), PearlSize, MaxPearls);
					noSystem = system == null;
				}
				if (system != null)
				{
					Vector3 center = base.PlayableCard.transform.position;
					Particles.Hold(system, buffer, pearls.Count, PearlSize, i =>
					{
						// The phase is offset by a third of a turn for each index, so pearl i
						// stays 120 degrees from its neighbours on an ellipse of 0.6 by 0.75
						// units.
						float p = Time.time * 0.9f + i * Mathf.PI * 2f / MaxPearls; // every pearl keeps its spot in the queue
						return center + Vector3.right * Mathf.Cos(p) * 0.6f + Vector3.forward * Mathf.Sin(p) * 0.75f + Vector3.up * 0.15f;
					});
				}
			}
			base.ManagedUpdate();
		}

		/// <summary>
		/// A generated orb is used when the embedded image gives null.
		/// </summary>
		static Texture2D LoadTexture() { return Embedded.Texture("PearlDecal.png") ?? Orb(); }

		static Texture2D Orb()
		{
			Texture2D t = new Texture2D(24, 24, TextureFormat.RGBA32, false) { filterMode = FilterMode.Point };
			// 11.5 is the middle of the 0 to 23 pixel grid; pixels more than 11 away are left
			// transparent.
			Vector2 center = new Vector2(11.5f, 11.5f);
			Vector2 shine = new Vector2(center.x - 4f, center.y + 4f);
			const float radius = 11f;
			for (int y = 0; y < 24; y++)
				for (int x = 0; x < 24; x++)
				{
					Vector2 at = new Vector2(x, y);
					if (Vector2.Distance(at, center) > radius) { t.SetPixel(x, y, Color.clear); continue; }
					// Brightest at the shine point, fading to the base blue-grey 17.6 pixels away.
					float highlight = Mathf.Clamp01(1f - Vector2.Distance(at, shine) / (radius * 1.6f));
					t.SetPixel(x, y, Color.Lerp(new Color(0.55f, 0.62f, 0.75f), Color.white, highlight));
				}
			t.Apply();
			return t;
		}

		public override bool RespondsToTakeDamage(PlayableCard source) { return base.PlayableCard != null && base.PlayableCard.OnBoard && base.PlayableCard.Health > 0; }
		public override IEnumerator OnTakeDamage(PlayableCard source)
		{
			// Example: [0] becomes [1,0] after a hit, then [2,1,0], and on a fourth hit [3,2,1]
			// with no new pearl.
			for (int i = 0; i < pearls.Count; i++) pearls[i]++;
			if (pearls.Count < MaxPearls) pearls.Add(0);
			base.PlayableCard.Anim.PlayTransformAnimation();
			yield return new WaitForSeconds(0.15f);
		}

		/// <summary>
		/// Only the player's card spews; an opponent's pearls are lost.
		/// </summary>
		public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer) { return base.PlayableCard != null && base.PlayableCard.OnBoard && !base.PlayableCard.OpponentCard && pearls.Count > 0; }
		public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
		{
			Util.PlaySound(base.PlayableCard.Info, "FTN_PearlSound");
			string pearlName = Util.Prop(base.PlayableCard.Info, "PearlSpewerOverride");
			foreach (int boost in pearls)
			{
				CardInfo clone = Util.GetCard(pearlName);
				// If the name finds no card, the rest of the pearls are dropped too.
				if (clone == null) break;
				if (boost > 0) clone.Mods.Add(new CardModificationInfo() { healthAdjustment = boost });
				yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(clone);
			}
		}
	}
}
