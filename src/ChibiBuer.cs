/*
 * Gives Chibi Buer its cardback and, once its animated portrait exists, adds spinning legs and a
 * glowing mouth copy to it. Build reaches private game fields by reflection to do this: the render
 * camera's live cameras keyed by stats layer, the displayer's portrait object, and the face's
 * emotion sprites. ManagedUpdate keeps calling Build until that succeeds. After that it watches
 * the mouth sprite and swaps in a matching glow sprite through GlowFor, which caches loaded
 * sprites by file name. RotatingLegs turns the legs at a steady rate plus a decaying boost, which
 * Turn raises.
 */
using BepInEx;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.TextureLoading;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace FTN;

// Chibi Buer wears its own cardback, and a pair of spinning legs is attached to the body of its
// animated portrait (Anim/Body), along with a glowing copy of its mouth.
public class BuerLegsAppearance : CardAppearanceBehaviour {
	public static Appearance appearance;
	
	private static Texture2D cardback;
	private static Texture2D legsTexture;
	/// <summary>
	/// Read only in Build.
	/// </summary>
	private static readonly FieldInfo PortraitObjField = AccessTools.Field(typeof(CardDisplayer3D), "instantiatedPortraitObj");
	private static readonly FieldInfo LiveCamerasField = AccessTools.Field(typeof(CardRenderCamera), "liveRenderCameras");
	private static readonly FieldInfo EmotionSpritesField = AccessTools.Field(typeof(CharacterFace), "emotionSprites");

	private GameObject legs;
	private SpriteRenderer mouth;       // The mouth shape the sprites keep setting
	private SpriteRenderer mouthGlow;   // Its glowing version, on the emission layer
	private List<CharacterFace.EmotionSprites> emotions; // Every mouth the face could be using
	/// <summary>
	/// Static and keyed by file name, so every Buer card shares it. An entry can hold null for a
	/// file that failed to load.
	/// </summary>
	private static readonly Dictionary<string, Sprite> mouthGlows = new Dictionary<string, Sprite>();
	private Sprite shownMouth;          // Whichever the face is showing, as of this frame

	public static void Init() {
		appearance = CardAppearanceBehaviourManager.Add("FTN", "BuerLegsAppearance", typeof(BuerLegsAppearance)).Id;
	}

	public override void ApplyAppearance() {
		// Both textures are loaded together, and the check rests on legsTexture alone.
		if (legsTexture == null) {
			cardback = Embedded.Texture("BuerCardback.png");
			legsTexture = Embedded.Texture("BuerLegs.png");
		}
		Card.RenderInfo.baseTextureOverride = cardback;
	}

	public override void ResetAppearance() {
		if (legs != null) {
			Object.Destroy(legs);
			// mouthGlow is created in the same Build call as legs, so it exists whenever legs
			// does.
			Object.Destroy(mouthGlow.gameObject);
		}
	}

	// Turning back towards the player gives it a good spin, before it settles.
	public void Turn() {
		// The 720 is added on top of the steady 12 degrees per second and decays in
		// RotatingLegs.Update.
		if (legs != null) legs.GetComponent<RotatingLegs>().boost = 720f;
	}

	// The portrait can only be found once the card has a live render camera, so the legs are built as soon as it is there.
	public override void ManagedUpdate() {
		// Build returns without setting legs while the camera or portrait is missing, so it is
		// tried again on the next update.
		if (legs == null) Build();
		else if (mouth.sprite != shownMouth) { // The faces swap the sprite in place between renders
			shownMouth = mouth.sprite;
			mouthGlow.sprite = GlowFor(shownMouth);
		}
	}

	private void Build() {
		var cameras = (Dictionary<RenderStatsLayer, Camera>)LiveCamerasField.GetValue(CardRenderCamera.Instance);
		if (Card.StatsLayer == null || !cameras.TryGetValue(Card.StatsLayer, out var camera)) return;
		// Passing true also searches inactive children for the displayer.
		var portraitObj = (GameObject)PortraitObjField.GetValue(camera.GetComponentInChildren<CardDisplayer3D>(true));
		if (portraitObj == null) return;
		legs = AttachLegs(portraitObj);
		legs.AddComponent<RotatingLegs>().degreesPerSecond = 12f;
		mouth = portraitObj.transform.Find("Anim/Body/Mouth").GetComponent<SpriteRenderer>();
		emotions = (List<CharacterFace.EmotionSprites>)EmotionSpritesField.GetValue(portraitObj.GetComponent<CharacterFace>());
		// A glowing copy of the mouth, drawn on the emission layer.
		var glow = new GameObject("FTN_MouthGlow");
		glow.layer = LayerMask.NameToLayer("CardOffscreenEmission");
		glow.transform.SetParent(mouth.transform, false);
		mouthGlow = glow.AddComponent<SpriteRenderer>();
		mouthGlow.sortingLayerID = mouth.sortingLayerID;
		mouthGlow.sortingOrder = mouth.sortingOrder;
		// Clearing this makes the next update see a change and give the new glow its first sprite.
		shownMouth = null;
	}

	// Finds the glow sprite matching the mouth the face is showing, loading each file only once.
	private Sprite GlowFor(Sprite current) {
		if (current == null) return null;
		foreach (var pair in emotions) {
			// Neutral pairs are skipped, so a neutral mouth gets no glow unless the same sprite
			// also belongs to another emotion's pair.
			if (pair.emotion == Emotion.Neutral) continue;
			string shape = current == pair.mouthOpen ? "Open" : current == pair.mouthClosed ? "Closed" : null;
			if (shape == null) continue;
			// For example, the open mouth of an emotion named X maps to "BuerXMouthOpen_e.png".
			// The first pair that matches decides the file.
			string file = $"Buer{pair.emotion}Mouth{shape}_e.png";
			if (!mouthGlows.TryGetValue(file, out var sprite)) {
				var texture = Embedded.Texture(file);
				if (texture != null) {
					// Lined up on the real sprite's own pivot, fraction for fraction, so it tracks
					// the mouth exactly in scale as well as position.
					var pivot = new Vector2(current.pivot.x / current.rect.width, current.pivot.y / current.rect.height);
					sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), pivot, current.pixelsPerUnit);
				}
				mouthGlows[file] = sprite; // Failures are remembered too, not looked for every frame
			}
			return sprite;
		}
		return null;
	}

	// Places the legs at the centre of the body's sprite, a hair in front of it.
	private static GameObject AttachLegs(GameObject portraitObj) {
		var body = portraitObj.transform.Find("Anim/Body").GetComponent<SpriteRenderer>();
		var centre = body.sprite.bounds.center;
		var legsObj = new GameObject("FTN_Legs") { layer = body.gameObject.layer };
		legsObj.transform.SetParent(body.transform, false);
		legsObj.transform.localPosition = new Vector3(centre.x, centre.y, 0.01f);
		var legsRenderer = legsObj.AddComponent<SpriteRenderer>();
		// Uses the body sprite's pixels-per-unit so the legs texture scales like the body art. The
		// sorting values are copied so the legs draw alongside the body.
		legsRenderer.sprite = Sprite.Create(legsTexture, new Rect(0, 0, legsTexture.width, legsTexture.height), new Vector2(0.5f, 0.5f), body.sprite.pixelsPerUnit);
		legsRenderer.sortingLayerID = body.sortingLayerID;
		legsRenderer.sortingOrder = body.sortingOrder;
		return legsObj;
	}
}

// Spins its object steadily, with a boost that eases off over time.
public class RotatingLegs : MonoBehaviour {
	public float degreesPerSecond = 15f;
	public float boost;

	private void Update() {
		transform.Rotate(0f, 0f, (degreesPerSecond + boost) * Time.deltaTime);
		// Moving 2·deltaTime of the way to zero each frame halves the boost in roughly a third of
		// a second. From 720 it falls to about 360 by 0.35 s.
		boost = Mathf.Lerp(boost, 0f, 2f * Time.deltaTime);
	}
}
