// Stand-in for Utage's engine: boot (custom commands registered), parameters, scenario start, jump
// and end, and commands run on request. No scenario files exist, so a scenario is its current label
// and nothing more: it runs no commands of its own and ends when EndScenario is called.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Utage
{
    /// <summary>The story engine; it boots in its first frame (Start).</summary>
    public class AdvEngine : MonoBehaviour
    {
        private AdvCommand _waitingCommand;
        private AdvGraphicManager _graphicManager;
        private AdvCameraManager _cameraManager;

        public AdvParamManager Param { get; } = new AdvParamManager();

        public AdvSettingDataManager SettingDataManager { get; } = new AdvSettingDataManager();

        public AdvScenarioPlayer ScenarioPlayer { get; } = new AdvScenarioPlayer();

        public AdvPage Page { get; } = new AdvPage();

        public AdvSaveManager SaveManager { get; } = new AdvSaveManager();

        public AdvConfig Config { get; } = new AdvConfig();

        public AdvUiManager UiManager { get; } = new AdvUiManager();

        public AdvSelectionManager SelectionManager { get; } = new AdvSelectionManager();

        public AdvGraphicManager GraphicManager => _graphicManager ?? (_graphicManager = new AdvGraphicManager(this));

        public AdvCameraManager CameraManager => _cameraManager ?? (_cameraManager = new AdvCameraManager(this));

        /// <summary>True until the engine has booted.</summary>
        public bool IsWaitBootLoading { get; private set; } = true;

        /// <summary>Nothing is loaded after boot: no scenario files exist.</summary>
        public bool IsLoading => IsWaitBootLoading;

        public bool IsEndScenario { get; private set; }

        private IEnumerable<AdvCustomCommandManager> CustomCommandManagers
            => GetComponentsInChildren<AdvCustomCommandManager>(true).Concat(FindObjectsOfType<AdvCustomCommandManager>()).Distinct();

        private void Start()
        {
            foreach (var manager in CustomCommandManagers.ToList()) manager.OnBootInit();
            IsWaitBootLoading = false;
        }

        private void Update()
        {
            if (_waitingCommand == null || _waitingCommand.Wait(this)) return;
            _waitingCommand = null;
            JumpToRegisteredLabel();
        }

        /// <summary>Starts a new game at the label.</summary>
        public void StartGame(string label)
        {
            foreach (var manager in CustomCommandManagers.ToList()) manager.OnClear();
            JumpScenario(label);
        }

        /// <summary>Moves the scenario to the label: its page begins.</summary>
        public void JumpScenario(string label)
        {
            Page.EndText();
            _waitingCommand = null;
            SelectionManager.Clear();
            ScenarioPlayer.MainThread.JumpManager.Clear();
            IsEndScenario = false;
            Page.ScenarioLabel = label;
            Debug.Log($"Utage: scenario {label}");
            Page.BeginText(string.Empty, string.Empty);
        }

        /// <summary>Ends the scenario and raises ScenarioPlayer.OnEndScenario.</summary>
        public void EndScenario()
        {
            Page.EndText();
            _waitingCommand = null;
            SelectionManager.Clear();
            IsEndScenario = true;
            Debug.Log($"Utage: end of scenario {Page.ScenarioLabel}");
            ScenarioPlayer.OnEndScenario.Invoke(ScenarioPlayer);
        }

        /// <summary>
        /// Runs a command as the scenario would: DoCommand, then, once Wait is false (asked each frame),
        /// the jump it registered.
        /// </summary>
        public void ExecuteCommand(AdvCommand command)
        {
            if (command == null) return;
            command.CurrentTread = ScenarioPlayer.MainThread;
            command.DoCommand(this);
            if (command.Wait(this))
            {
                _waitingCommand = command;
                return;
            }
            JumpToRegisteredLabel();
        }

        /// <summary>Builds the command from its id and cells (Arg1..Arg6, then Text) and runs it.</summary>
        public AdvCommand ExecuteCommand(string id, params string[] args)
        {
            var command = AdvCommandParser.CreateCommand(id, AdvCommandParser.CreateRow(id, args), SettingDataManager);
            ExecuteCommand(command);
            return command;
        }

        private void JumpToRegisteredLabel()
        {
            var label = ScenarioPlayer.MainThread.JumpManager.TakeLabel();
            if (label != null) JumpScenario(label);
        }
    }

    /// <summary>Plays the scenario; here it only tells when a scenario ends.</summary>
    public class AdvScenarioPlayer
    {
        public UnityEvent<AdvScenarioPlayer> OnEndScenario { get; } = new UnityEvent<AdvScenarioPlayer>();

        public AdvScenarioThread MainThread { get; } = new AdvScenarioThread();
    }

    /// <summary>A thread of the scenario, running commands one after another.</summary>
    public class AdvScenarioThread
    {
        public AdvJumpManager JumpManager { get; } = new AdvJumpManager();
    }

    /// <summary>The label a command asked to jump to once it has finished.</summary>
    public class AdvJumpManager
    {
        private string _label;

        public void RegistoreLabel(string label) => _label = label;

        internal string TakeLabel()
        {
            var label = _label;
            _label = null;
            return label;
        }

        internal void Clear() => _label = null;
    }

    /// <summary>The current page: the scenario label and the text shown.</summary>
    public class AdvPage
    {
        private bool _isTextShowing;

        public UnityEvent<AdvPage> OnBeginText { get; } = new UnityEvent<AdvPage>();

        public UnityEvent<AdvPage> OnEndText { get; } = new UnityEvent<AdvPage>();

        public string ScenarioLabel { get; internal set; } = string.Empty;

        public string CharacterName { get; private set; } = string.Empty;

        public string TextData { get; private set; } = string.Empty;

        /// <summary>Ends the text shown, if any, and shows this one.</summary>
        internal void BeginText(string characterName, string text)
        {
            EndText();
            CharacterName = characterName;
            TextData = text;
            _isTextShowing = true;
            if (text.Length > 0) Debug.Log(characterName.Length > 0 ? $"{characterName}: {text}" : text);
            OnBeginText.Invoke(this);
        }

        internal void EndText()
        {
            if (!_isTextShowing) return;
            _isTextShowing = false;
            OnEndText.Invoke(this);
        }
    }

    /// <summary>The choices added by Selection commands, shown by SelectionEnd.</summary>
    public class AdvSelectionManager
    {
        private readonly List<KeyValuePair<string, string>> _selections = new List<KeyValuePair<string, string>>();
        private AdvScenarioThread _thread;

        /// <summary>The choices' texts, in the order they were added.</summary>
        public IList<string> Texts => _selections.Select(s => s.Key).ToList();

        /// <summary>True while shown choices wait to be chosen.</summary>
        public bool IsWaitSelect { get; private set; }

        internal void AddSelection(string text, string jumpLabel) => _selections.Add(new KeyValuePair<string, string>(text, jumpLabel));

        internal void Show()
        {
            IsWaitSelect = _selections.Count > 0;
            for (var i = 0; i < _selections.Count; i++) Debug.Log($"Utage: choice {i}: {_selections[i].Key}");
        }

        /// <summary>Chooses a shown choice: the scenario jumps to its label.</summary>
        public void Select(int index, AdvEngine engine)
        {
            if (!IsWaitSelect || index < 0 || index >= _selections.Count)
            {
                Debug.LogError($"Utage: no choice {index}");
                return;
            }
            engine.ScenarioPlayer.MainThread.JumpManager.RegistoreLabel(_selections[index].Value);
            Clear();
        }

        internal void Clear()
        {
            _selections.Clear();
            IsWaitSelect = false;
        }
    }

    /// <summary>The characters on stage, each an object under the engine named after the character, made from the character prefab.</summary>
    public class AdvGraphicManager
    {
        private const string CharacterPrefab = "Utage/Character";

        private readonly AdvEngine _engine;
        private readonly Dictionary<string, GameObject> _characters = new Dictionary<string, GameObject>();

        internal AdvGraphicManager(AdvEngine engine)
        {
            _engine = engine;
        }

        internal GameObject ShowCharacter(string characterName)
        {
            GameObject character;
            if (_characters.TryGetValue(characterName, out character) && character != null) return character;
            // a character's setting names its prefab; with no settings sheet every character is "Utage/Character"
            character = Object.Instantiate(Resources.Load<GameObject>(CharacterPrefab), _engine.transform);
            character.name = characterName;
            _characters[characterName] = character;
            return character;
        }

        /// <summary>Takes every character off the stage.</summary>
        public void Clear()
        {
            foreach (var character in _characters.Values) Object.Destroy(character);
            _characters.Clear();
        }
    }

    /// <summary>The engine's cameras, each under a root object of the same name.</summary>
    public class AdvCameraManager
    {
        private readonly AdvEngine _engine;

        internal AdvCameraManager(AdvEngine engine)
        {
            _engine = engine;
        }

        /// <summary>The root named name, with a child camera of the same name (made on first use).</summary>
        public CameraRoot FindCameraRoot(string name)
        {
            var existing = _engine.transform.Find(name);
            if (existing != null && existing.GetComponent<CameraRoot>() != null) return existing.GetComponent<CameraRoot>();
            var root = new GameObject(name);
            root.transform.SetParent(_engine.transform, false);
            var camera = new GameObject(name);
            camera.transform.SetParent(root.transform, false);
            camera.AddComponent<Camera>();
            return root.AddComponent<CameraRoot>();
        }
    }

    /// <summary>The root object of one of the engine's cameras.</summary>
    public class CameraRoot : MonoBehaviour
    {
    }

    public class AdvSaveManager
    {
        public enum SaveType
        {
            Default,
            SavePoint,
            Disable,
        }

        public SaveType Type { get; set; } = SaveType.Default;

        /// <summary>Drops the screen capture kept for a save; nothing is drawn here, so none is kept.</summary>
        public void ClearCaptureTexture()
        {
        }
    }

    public class AdvConfig
    {
        /// <summary>Skip mode (read-through of pages).</summary>
        public bool IsSkip { get; set; }
    }

    public class AdvUiManager
    {
        /// <summary>Custom input switch: the game clears it while a command holds the player's input and sets it to hand input back.</summary>
        public bool IsInputTrigCustom { get; set; }
    }
}
