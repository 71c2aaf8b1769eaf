/*
 * Provides an in-game developer console that appears on a hot key or on a sequence of taps in the
 * screen's edge bands, and sends typed lines to a ConsoleControl for execution. Awake finds every
 * method marked with the ConsoleCommand attribute and registers it through the static instance, so
 * the instance must be set before that scan runs. Start subscribes to the console's visibility and
 * log events, grants the initial permissions and restores the saved "Console Active" state. The
 * static helpers (Print, Add, RegisterCommand) do nothing until an instance with a console exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.UI;

namespace Tin
{
    public class ConsoleTool : MonoBehaviour
    {
        private bool isVisible = false;

        public TweeningPanel ConsoleView;
        public InputField inputField;
        public Text LogText;
        public TextMeshProUGUI LogTextB;
        public RectTransform LogParent;
        public GameObject QuickButton;

        private ConsoleControl console = new ConsoleControl();


        public static ConsoleTool instance;

        private void Start()
        {
            // The console field is created inline, so this check only matters if the field is
            // replaced; the unsubscribes in OnDestroy assume these subscriptions were made.
            if (console != null)
            {
                console.visibilityChanged += OnVisibilityChanged;
                console.logChanged += OnLogChanged;
            }

            UpdateLog(console.log);

            isVisible = ConsoleView.visible;

            // Each entry is compared with the region code that Update computes for a click, in the
            // order the clicks must arrive.
            touchcode = new int[] { 6, 5, 4, 3, 6 };

            AddPermission(ResourceSingleton<TinDebug>.instance.ConsolePermissions.ToArray());

            AddPermission(BBGameController.instance.Player.GetPermissions());

            if (Debug.isDebugBuild)
            {
                AddPermission("debug");
            }

            ConsoleView.Activate(Data.Get<bool>("Console Active", false));
        }

        private void Awake()
        {
            // Set first because each SetHandler call below registers through
            // ConsoleTool.RegisterCommand, which returns early while instance is null.
            instance = this;

            System.Type[] types = typeof(ConsoleTool).Assembly.GetTypes();

            foreach (System.Type t in types)
            {
                System.Reflection.MethodInfo[] meths = t.GetMethods();

                foreach (System.Reflection.MethodInfo m in meths)
                {
                    object[] attributes = m.GetCustomAttributes(typeof(ConsoleCommand), true);

                    if (attributes.Length == 0)
                    {
                        continue;
                    }

                    (attributes[0] as ConsoleCommand).SetHandler((Action<string[]>)Delegate.CreateDelegate(typeof(Action<string[]>), m));
                }
            }
        }

        private void OnDestroy()
        {
            console.visibilityChanged -= OnVisibilityChanged;
            console.logChanged -= OnLogChanged;
        }

        private void Update()
        {
            // F1 only opens the console while T is held down.
            if (Input.GetKeyDown(KeyCode.F1) && Input.GetKey(KeyCode.T))
            {
                SetVisible();
            }

            if (Input.GetMouseButtonDown(0))
            {

                // Edge bands are 10% of the width on the left and right and 20% of the height at
                // the bottom and top.
                var px = Screen.width * 0.10f;
                var py = Screen.height * 0.2f;

                var touch = (Vector2)Input.mousePosition;

                // Horizontal code: 1 for the left band, 2 for the right band, 0 otherwise.
                // Vertical code: 2 for the bottom band (mouse y starts at 0 at the bottom), 4 for
                // the top band, 0 otherwise. The sum gives each band and corner its own value,
                // e.g. a click in the bottom-left corner gives 1 + 2 = 3 and one in the top-right
                // gives 2 + 4 = 6.
                var x = touch.x < px ? 1 : (touch.x > Screen.width - px) ? 2 : 0;
                var y = touch.y < py ? 2 : (touch.y > Screen.height - py) ? 4 : 0;

                if ((x + y) > 0)
                {
                    Trigger(x + y);
                }
            }

            if (inputField.IsActive() && ConsoleView.visible)
            {
                if (Input.GetKeyDown(KeyCode.Return)) 
                {
                    Execute();
                }
            }
        }

        [ConsoleCommand("imapermafrostwitch", "", "hidden")]
        public static void AddPermission(params string[] args)
        {
            // Duplicates are skipped, so granting the same permission twice logs and forwards it
            // only once.
            if(args.Length == 0) return;

            foreach (string permission in args)
            {
                if (!ConsoleControl.permissions.Contains(permission))
                {
                    TIN.Log("Adding permission ", permission);
                    ConsoleControl.permissions.Add(permission);
                    BBGameController.instance.Player.AddPermission(permission);
                }
            }
        }

        public static bool PrintToLog { get { return ConsoleControl.printtolog; } }

        public static void Print(string msg)
        {
            if(instance == null || instance.console == null) return;

            instance.console.RunCommand("echo", msg);
        }

        // ---- COMMANDS ---- //
        public static void Add(string comm, System.Action handler, string help)
        {
            System.Action<string[]> call = delegate (string[] s)
            {
                handler();
            };

            RegisterCommand(comm, call, help, string.Empty);
        }

        public static void Add(string comm, System.Action<string[]> handler, string help)
        {
            RegisterCommand(comm, handler, help, string.Empty);
        }

        public static void RegisterCommand(string comm, System.Action<string[]> handler, string help, string permission = "")
        {
            if(instance == null || instance.console == null) return;

            instance.console.RegisterCommand(comm, handler, help, permission);
        }

        private Queue<int> triggers;
        private int[] touchcode;
        private bool touchcode_entered = false;
        private bool last_touch = false;
        public void Trigger(int num)
        {
            // The queue keeps only the most recent touchcode.Length region codes, dropping the
            // oldest before adding a new one.
            if (triggers == null) triggers = new Queue<int>();

            if (triggers.Count >= touchcode.Length)
            {
                triggers.Dequeue();
            }

            triggers.Enqueue(num);

            var actual = triggers.ToArray();

            var fail = false;

            // Fails until the queue is full, then compares oldest-to-newest with the code. With a
            // five-entry code, the console opens only on the click that completes five matching
            // codes in a row.
            for (int i = 0; i < touchcode.Length; i++)
            {
                if(actual.Length <= i)
                {
                    fail = true;
                }
                else
                {
                    if (actual[i] != touchcode[i])
                    {
                        fail = true;
                    }
                }
            }


            if (fail) return;

            touchcode_entered = true;

            SetVisible();
            // Cleared so the same taps cannot reopen the console until the whole sequence is
            // entered again.
            triggers.Clear();
        }

        

        public void Close()
        {
            SetVisible(false);
            ConsoleView.Activate(false);
            Data.Set("Console Active", false);
        }

        public void Open()
        {
            SetVisible(true);
        }

        public void Toggle()
        {
            SetVisible();
        }

        public void SetVisible(bool? active = null)
        {
            // A null argument flips the current state; true or false sets it directly.
            isVisible = active.HasValue ? active.Value : !isVisible;

            ConsoleView.visible = isVisible;

            if (!isVisible)
            {
                LogParent.anchorMin = Vector2.zero;

                inputField.DeactivateInputField();
                inputField.text = string.Empty;
            }
            else
            {
                inputField.ActivateInputField();
            }

            Data.Set("Console Active", true);
        }

        void OnVisibilityChanged(bool visible)
        {
            SetVisible(visible);
        }

        void OnLogChanged(string[] newLog)
        {
            UpdateLog(newLog);
        }

        /// <summary>
        /// A null log clears both text components instead of joining.
        /// </summary>
        public void UpdateLog(string[] log)
        {
            if(log == null)
            {
                LogText.text = string.Empty;
                LogTextB.text = string.Empty;
                return;
            }

            LogText.text = string.Join("\n", log);
            LogTextB.text = string.Join("\n", log);
        }

        public void Execute()
        {
            console.RunCommand(inputField.text);

            inputField.text = string.Empty;
            inputField.ActivateInputField();

        }


    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ConsoleCommand : Attribute
    {
        /// <summary>
        /// Filled from the attribute arguments; handler stays null until Awake finds the marked
        /// method and calls SetHandler.
        /// </summary>
        public string command;
        public string help;
        public string permission;
        public Action<string[]> handler;

        public ConsoleCommand(string _command, string _help = "", string _permission = "", bool _extra = false)
        {
            command = _command;
            help = _help;
            permission = _permission;
        }

        public void SetHandler(Action<string[]> a)
        {
            // Registration happens here rather than in the constructor because the handler is only
            // known once the marked method has been found.
            this.handler = a;
            ConsoleTool.RegisterCommand(command, handler, help, permission);
        }
    }
}
