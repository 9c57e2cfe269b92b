// Stand-in for the game's text, dialogue, rulebook, card displays, colours and sound (engine stand-in: holds state, nothing is drawn or played).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

namespace DiskCardGame
{
    public enum Emotion { Neutral, Laughter, Anger, Quiet, Surprise, Curious }

    public class DialogueEvent
    {
        public enum Speaker { Single }
        public class Line { public string text; }
        public string id;
        public List<Line> mainLines = new List<Line>();
        public List<List<Line>> repeatLines = new List<List<Line>>();
    }

    // A card that speaks: each line it plays is shown by the text displayer.
    public class TalkingCard : SpecialCardBehaviour
    {
        public readonly List<string> linesPlayed = new List<string>();
        /// <summary>
        /// The line's text is only added to linesPlayed and the method returns at once, so nothing
        /// is shown or voiced, unlike the game's talking card, which speaks the line with its face.
        /// </summary>
        public IEnumerator PlayLine(DialogueEvent.Line line)
        {
            linesPlayed.Add(line.text);
            yield break;
        }
    }

    public partial class DialogueEventStrings
    {
        private readonly string eventName;
        private readonly string[] mainLines;
        private readonly string[][] repeatLines;
        public DialogueEventStrings(string eventName, string[] mainLines, string[][] repeatLines)
        {
            this.eventName = eventName; this.mainLines = mainLines; this.repeatLines = repeatLines;
        }
        public DialogueEvent CreateEvent(string cardName) => new DialogueEvent
        {
            id = cardName + "_" + eventName,
            mainLines = Lines(mainLines),
            repeatLines = System.Array.ConvertAll(repeatLines ?? new string[0][], Lines).ToList(),
        };
        static List<DialogueEvent.Line> Lines(string[] lines) => System.Array.ConvertAll(lines ?? new string[0], t => new DialogueEvent.Line { text = t }).ToList();
    }

    // Every line shown is kept in messages, in order.
    public class TextDisplayer : Singleton<TextDisplayer>
    {
        public enum LetterAnimation { None, Jitter }
        public readonly List<string> messages = new List<string>();

        /// <summary>
        /// The message is recorded and the method waits length seconds, but nothing is drawn, and
        /// speed, emotion, letterAnimation, speaker and variableStrings are ignored, unlike the
        /// game, which types the text out on screen.
        /// </summary>
        public IEnumerator ShowThenClear(string message, float length, float speed = 0f, Emotion emotion = Emotion.Neutral,
            LetterAnimation letterAnimation = LetterAnimation.None, DialogueEvent.Speaker speaker = DialogueEvent.Speaker.Single, string[] variableStrings = null)
        {
            messages.Add(message);
            yield return new WaitForSeconds(length);
        }

        /// <summary>
        /// The method returns right after recording the message, while the game's version keeps the
        /// text up until the player gives input.
        /// </summary>
        public IEnumerator ShowUntilInput(string message)
        {
            messages.Add(message);
            yield break;
        }
    }

    public partial class CharacterFace : ManagedBehaviour
    {
        public class EmotionSprites
        {
            public Emotion emotion;
            public Sprite mouthOpen, mouthClosed;
        }
        private List<EmotionSprites> emotionSprites = new List<EmotionSprites>();
    }

    // Shown or hidden is the controller object's active state.
    public partial class RuleBookController : Singleton<RuleBookController>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetShown(bool shown) => gameObject.SetActive(shown);
    }

    public partial class AbilityPageContent : ManagedBehaviour
    {
        private TextMeshPro nameTextMesh = new GameObject("Name").AddComponent<TextMeshPro>();
        private TextMeshPro descriptionTextMesh = new GameObject("Description").AddComponent<TextMeshPro>();
        private Renderer iconRenderer = new GameObject("Icon").AddComponent<MeshRenderer>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowAbility(Ability ability)
        {
            AbilityInfo info = AbilitiesUtil.GetInfo(ability);
            nameTextMesh.text = info?.rulebookName;
            descriptionTextMesh.text = info?.rulebookDescription;
            iconRenderer.material.mainTexture = AbilitiesUtil.LoadAbilityIcon(ability.ToString());
        }
    }

    public partial class AbilityIconInteractable : MainInputInteractable
    {
        public Ability Ability { get; private set; }
        public void AssignAbility(Ability ability, CardInfo info = null, PlayableCard card = null) => Ability = ability;
        public void SetIcon(Texture2D icon)
        {
            Renderer renderer = GetComponent<Renderer>();
            if (renderer) renderer.material.mainTexture = icon;
        }

        /// <summary>
        /// The body is empty here, whereas in the game an alternate select on an ability icon opens
        /// the rulebook at that ability.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnAlternateSelectStarted() { }
    }

    public abstract partial class CardDisplayer : ManagedBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTextColors(CardRenderInfo renderInfo)
        {
            SetNameTextColor(renderInfo.nameTextColor);
            SetAttackTextColor(renderInfo.attackTextColor);
            SetHealthTextColor(renderInfo.healthTextColor);
        }
        protected abstract void SetNameTextColor(Color color);
        protected abstract void SetAttackTextColor(Color color);
        protected abstract void SetHealthTextColor(Color color);
    }

    public partial class CardDisplayer3D : CardDisplayer
    {
        private GameObject instantiatedPortraitObj;
        private TextMeshPro nameText = new GameObject("Name").AddComponent<TextMeshPro>(), attackText = new GameObject("Attack").AddComponent<TextMeshPro>(), healthText = new GameObject("Health").AddComponent<TextMeshPro>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetName(string name) => nameText.text = name;

        protected override void SetNameTextColor(Color color) => nameText.color = color;
        protected override void SetAttackTextColor(Color color) => attackText.color = color;
        protected override void SetHealthTextColor(Color color) => healthText.color = color;
    }

    public class CardRenderCamera : ManagedBehaviour
    {
        static CardRenderCamera instance;
        public static CardRenderCamera Instance => instance ? instance : instance = new GameObject("CardRenderCamera").AddComponent<CardRenderCamera>();
        private Dictionary<RenderStatsLayer, Camera> liveRenderCameras = new Dictionary<RenderStatsLayer, Camera>();
    }

    public partial class LiveRenderCard : CardAppearanceBehaviour
    {
        public override void ApplyAppearance() { }
    }

    public class RenderLiveStatsLayer : RenderStatsLayer { }

    public class GameColors
    {
        public static readonly GameColors Instance = new GameColors();
        public Color yellow = new Color(1f, 0.85f, 0.2f, 1f);
        public Color glowSeafoam = new Color(0.5f, 1f, 0.85f, 1f);
        public Color glowRed = new Color(1f, 0.2f, 0.2f, 1f);
        public Color darkBlue = new Color(0.1f, 0.15f, 0.45f, 1f);
        public Color brightBlue = new Color(0.3f, 0.6f, 1f, 1f);
        public Color fuschia = new Color(1f, 0.1f, 0.6f, 1f);
    }

    public static class Localization
    {
        /// <summary>
        /// The English text is returned unchanged, while the game looks it up for the chosen
        /// language.
        /// </summary>
        public static string Translate(string english) => english;
        public static string ToUpper(string text) => text?.ToUpperInvariant();
    }

    public enum MixerGroup { None, TableObjectsSFX }

    public class AudioParams
    {
        public class Pitch
        {
            public enum Variation { None, Small }
            public Variation variation;
            public Pitch(Variation variation) { this.variation = variation; }
        }
    }

    // Sounds are looked up by name in SFX; the id of every sound played is kept in played, in order.
    public partial class AudioController
    {
        public static AudioController Instance = new AudioController();
        private List<AudioClip> SFX = new List<AudioClip>();
        public readonly List<string> played = new List<string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AudioClip GetAudioClip(string soundId) => SFX.Find(c => c.name == soundId);

        /// <summary>
        /// Nothing is played: the clip is only looked up and the id recorded in played, and every
        /// argument but soundId is ignored.
        /// </summary>
        public void PlaySound2D(string soundId, MixerGroup mixerGroup = MixerGroup.None, float volume = 1f, float skipToTime = 0f,
            AudioParams.Pitch pitch = null, object repetition = null, object randomization = null, object distortion = null, bool looping = false) => Play(soundId);

        public void PlaySound3D(string soundId, MixerGroup mixerGroup, Vector3 position, float volume = 1f, float skipToTime = 0f) => Play(soundId);

        void Play(string soundId)
        {
            GetAudioClip(soundId);
            played.Add(soundId);
        }
    }
}
