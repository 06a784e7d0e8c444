/*
 * Watches keyboard hook events while its window has focus and collects keys into a buffer that
 * Enter turns into a code. Keys aimed at an eligible numeric editor are swallowed and replayed to
 * it later. A key reaches the editor only if no other key press follows within 30 ms, so fast
 * bursts stay in the buffer. ProcessCode gives the code to exported interpreters and the window's
 * own interpreter inside a started task. It then posts the resolved action, or a not-recognized
 * message, back to the UI thread. The pending replay is shared state guarded by one lock.
 */
using Zalledor.App.Core.Resources;
using Zalledor.Reflection;
using Zalledor.UI;
using Zalledor.UI.Forms;
using Zalledor.UI.Win32;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenraNix.ComponentModel.Composition;
using ELMEVEX.Reflection;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using ELMEVEX.UI.Desktop;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Services
{
    public class ReaderCodeListenerService : WindowService
    {
        /// <summary>
        /// Taken by the hook handlers, the delay task and the posted delivery; nested locking on
        /// one thread is allowed, so the helpers may call each other.
        /// </summary>
        private readonly object m_sendKeyToControlLocker = new object();

        /// <summary>
        /// Contract name passed to GetExports when interpreters are gathered; the parameterless
        /// constructor leaves it null.
        /// </summary>
        private readonly string m_interpreterContractName;
        /// <summary>
        /// Starts null, but the first key press always resets it to empty because the default
        /// last-press time is DateTime.MinValue, well over 5 s ago.
        /// </summary>
        private string m_input;
        private DateTime m_lastKeyPressDateTime;
        /// <summary>
        /// Location of the interpreter that last resolved a code, preferred next time; null before
        /// any match and when the window's own interpreter matched.
        /// </summary>
        private Uri m_lastInterpreter;

        /// <summary>
        /// Non-null only while a replay waits out its delay; target and value describe that pending
        /// key until it is delivered or cancelled.
        /// </summary>
        private CancellationTokenSource m_sendKeyToControlTokenSource;
        private TextBoxBase m_sendKeyToControlTarget;
        private char m_sendKeyToControlValue;

        public ReaderCodeListenerService() : this(null)
        {
        }
        public ReaderCodeListenerService(string interpreterContractName)
        {
            m_interpreterContractName = interpreterContractName;
        }

        /// <summary>
        /// Stop removes the same delegates, so calls must pair; a second Start without Stop would
        /// attach each handler twice.
        /// </summary>
        protected override void Start()
        {
            HookManager.KeyPress += HookManager_KeyPress;
            HookManager.KeyDown += HookManager_KeyDown;
        }
        protected override void Stop()
        {
            HookManager.KeyPress -= HookManager_KeyPress;
            HookManager.KeyDown -= HookManager_KeyDown;
        }

        private void HookManager_KeyDown(object sender, KeyEventArgs e)
        {
            if (!HasFocus())
                return;

            // Suppresses the key-down of editable keys in an eligible editor; the character itself
            // arrives through KeyPress and is replayed later.
            if (IsInput(out var textBox, e))
            {
                if (textBox != null)
                    e.Handled = true;
            }

            if (!string.IsNullOrEmpty(m_input))
            {
                // Enter ends a code only when something is buffered; the pending replay of the
                // last character is cancelled so it never lands in the editor.
                if (e.KeyCode == Keys.LineFeed || e.KeyCode == Keys.Return)
                {
                    CancellSendDelayedKeyToControl();

                    // Trim also drops a carriage return or line feed that KeyPress appended when
                    // no editor was focused.
                    var keyCode = m_input.Trim();
                    m_input = string.Empty;

                    if (string.IsNullOrEmpty(keyCode))
                        return;

                    // The word scan followed by Enter opens a manual entry dialog instead of being
                    // interpreted, and the key is left unhandled.
                    if (string.Equals(keyCode, "scan", StringComparison.OrdinalIgnoreCase))
                    {
                        ShowScanCodeDialog();
                        return;
                    }

                    e.Handled = true;
                    ProcessCode(keyCode);
                }
            }
        }
        private void HookManager_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Settles the previous key before anything else: if its 30 ms are not yet over it is
            // dropped as part of a burst; if they are, it is delivered now, ahead of this key.
            CancellOrSendDelayedKeyToControl();

            if (!IsInput(out var textBox, e.KeyChar))
                return;

            // A pause of 5 s or more starts a new code; keys at 0 s and 6 s leave only the second
            // in the buffer.
            if ((DateTime.UtcNow - m_lastKeyPressDateTime).TotalSeconds >= 5)
                m_input = string.Empty;

            if (e.KeyChar == 8)
            {
                if (m_input.Length > 0)
                    m_input = m_input.Substring(0, m_input.Length - 1);
            }
            else if (e.KeyChar == 27)
                m_input = string.Empty;
            else
                m_input += e.KeyChar.ToString();

            m_lastKeyPressDateTime = DateTime.UtcNow;

            // Line ends are neither replayed nor echoed; in an eligible editor the key is withheld
            // for replay, elsewhere the growing buffer is shown as a status message.
            if (e.KeyChar != '\n' && e.KeyChar != '\r')
            {
                if (textBox != null)
                {
                    e.Handled = true;
                    SendKeyToControl(textBox, e.KeyChar);
                    return;
                }

                AllarenAppInfo.ShowMessage(default(DataStateType), string.Format(Zalledor.App.Core.Resources.Names.ReaderCodeListenerService_HookManager_KeyPress_Wpisany_kod__0_, m_input));
                return;
            }
        }

        private bool IsInput(out TextBoxBase textBox, KeyEventArgs e)
        {
            if (!IsInput(out textBox))
                return false;

            if (textBox != null)
            {
                if (e.Modifiers.HasFlag(Keys.Control))
                    return false;

                // Masking with Keys.KeyCode strips modifier bits, so Shift+Left still matches
                // Left; these editing and navigation keys, and Ctrl combinations, reach the editor
                // directly.
                var k = System.Windows.Forms.Keys.KeyCode & e.KeyData;

                return k != Keys.Back &&
                       k != Keys.Tab &&
                       e.KeyData != (Keys.Shift | Keys.Enter) &&
                       k != Keys.Delete &&
                       k != Keys.Down && k != Keys.Up && k != Keys.Right && k != Keys.Left &&
                       k != Keys.Home && k != Keys.End &&
                       (k < Keys.F1 || k > Keys.F24);
            }

            return true;
        }
        private bool IsInput(out TextBoxBase textBox, char character)
        {
            if (!IsInput(out textBox))
                return false;

            if (textBox != null)
            {
                // In an editor, control characters below 28 other than backspace and line feed are
                // not input, so carriage return (13) and Escape (27) go straight to the editor and
                // Escape does not clear the buffer there.
                if (character < 28 && character != 8 && character != '\n')
                    return false;
            }

            return true;
        }
        private bool HasFocus()
        {
            var activeForm = Form.ActiveForm;
            var isMainWindow = Model is IAppMainWindow;
            var me = Target;

            // Focused means this window's form is active, or, for a main window model, the active
            // form is a non-modal form it owns; no active form means not focused.
            if (activeForm == null || (activeForm != me && (!isMainWindow || activeForm.Modal || activeForm.Owner != me)))
                return false;

            return true;
        }
        private bool IsInput(out TextBoxBase textBox)
        {
            textBox = null;

            if (!HasFocus())
                return false;

            var form = Form.ActiveForm;
            var control = form.FindFocusedControl();

            if (control != null)
            {
                // A focused TextEdit, or a native Edit window found by handle when no managed
                // control has focus, turns capture off entirely.
                if (control.GetType().Name == "TextEdit")
                    return false;

                // Read-only text boxes are not editors, so keys over them are buffered as on any
                // other control.
                if (control is TextBoxBase tb && !tb.ReadOnly)
                    textBox = tb;
            }
            else
            {
                var activeHwnd = NativeWindowAPI.GetFocusControlHandle();
                if (activeHwnd != IntPtr.Zero && string.Equals(activeHwnd.GetWindowClassName(), "Edit", StringComparison.OrdinalIgnoreCase))
                    return false;
            }

            // A writable text box is an eligible editor only in an IControlTarget form when it or
            // its parent is an INumericEditControl; any other writable text box turns capture off.
            if (textBox != null)
            {
                if (!(form is IControlTarget))
                    return false;

                if (!(textBox is INumericEditControl) && !(textBox.Parent is INumericEditControl))
                    return false;
            }

            return true;
        }

        public void ProcessCode(string code)
        {
            // ASCII group separators become '|'; a null or blank code is ignored.
            code = code?.Trim().Replace("\x1D", "|");
            if (string.IsNullOrEmpty(code))
                return;

            // Captured on the calling thread: the window's model, or failing that its explicit
            // controller, may interpret codes itself.
            var windowBuildInInterpreter = Model as IReaderCodeInterpreter ?? ExplicitController as IReaderCodeInterpreter;

            Task.Factory.StartNew(() =>
            {
                var interpretersWithLocation = ApplicationComponentManager.GetExports<IReaderCodeInterpreter>(m_interpreterContractName)
                    .Select(x => Tuple.Create(x.Location, x.CreateInstance()))
                    .ToList();

                if (windowBuildInInterpreter != null)
                    interpretersWithLocation.Add(Tuple.Create<Uri, IReaderCodeInterpreter>(null, windowBuildInInterpreter));

                // Tried first are IReaderCodeInterpreterWithIgnoringLastUsed implementations, then
                // the last successful location, with all tied when none is recorded, then
                // ascending Order. Example: A with Order 1 and last-used B with Order 2 run as B,
                // then A.
                interpretersWithLocation = interpretersWithLocation
                    .OrderByDescending(x => x.Item2 is IReaderCodeInterpreterWithIgnoringLastUsed ? 1 : 0)
                    .ThenByDescending(x => m_lastInterpreter == null || x.Item1 == m_lastInterpreter)
                    .ThenBy(x => x.Item2.Order)
                    .ToList();

                Action action = null;
                IReaderCodeInterpreter interpreter = null;

                // The first non-null action from Resolve wins, and that interpreter's location is
                // remembered for the next code.
                foreach (var x in interpretersWithLocation)
                {
                    action = x.Item2.Resolve(code);
                    if (action != null)
                    {
                        m_lastInterpreter = x.Item1;
                        interpreter = x.Item2;
                        break;
                    }
                }
                // The action runs on the UI thread after a recognized-code message; any exception
                // it throws is shown with the resolving interpreter instead of propagating.
                AllarenUIManager.Post(() =>
                {
                    if (action != null)
                    {
                        AllarenAppInfo.ShowMessage(default(DataStateType), string.Format(Zalledor.UI.Core.Resources.Names.ReaderCodeListenerService_ProcessCode_Rozpoznany_kod_0_, code));

                        try
                        {
                            action();
                        }
                        catch (Exception e)
                        {
                            AllarenUIManager.ShowException(interpreter, e);
                        }
                    }
                    else
                    {
                        AllarenAppInfo.ShowMessage(default(DataStateType), string.Format(Zalledor.UI.Core.Resources.Names.ReaderCodeListenerService_ProcessCode_Nierozpoznany_kod_0_, code));
                    }
                });
            });
        }

        #region SendKeyToControl

        /// <summary>
        /// A token means the previous key is still waiting, so it is cancelled; a target without a
        /// token means its timer fired but the posted delivery has not run, so it is delivered now
        /// to keep key order.
        /// </summary>
        private void CancellOrSendDelayedKeyToControl()
        {
            lock (m_sendKeyToControlLocker)
            {
                if (m_sendKeyToControlTokenSource != null)
                    CancellSendDelayedKeyToControl();
                else if (m_sendKeyToControlTarget != null)
                    SendDelayedKeyToControl();
            }
        }
        private void CancellSendDelayedKeyToControl()
        {
            lock (m_sendKeyToControlLocker)
            {
                if (m_sendKeyToControlTokenSource != null)
                {
                    m_sendKeyToControlTokenSource.Cancel();
                    m_sendKeyToControlTokenSource = null;
                    m_sendKeyToControlTarget = null;
                }
            }
        }
        private void SendDelayedKeyToControl()
        {
            lock (m_sendKeyToControlLocker)
            {
                if (m_sendKeyToControlTarget != null)
                {
                    // Raises the protected OnKeyPress through reflection so the editor handles the
                    // character as typed, except a backspace aimed at a TextBoxMaskBox; clearing
                    // the target makes delivery happen at most once.
                    if (m_sendKeyToControlTarget.GetType().Name != "TextBoxMaskBox" || m_sendKeyToControlValue != 8)
                        Method.Invoke(m_sendKeyToControlTarget, "OnKeyPress", true, new KeyPressEventArgs(m_sendKeyToControlValue));

                    m_sendKeyToControlTarget = null;
                }
            }
        }

        private void SendKeyToControl(TextBoxBase textBox, char character)
        {
            lock (m_sendKeyToControlLocker)
            {
                // Replaces the pending token; the KeyPress handler settles any earlier one first
                // through CancellOrSendDelayedKeyToControl.
                m_sendKeyToControlTokenSource = new CancellationTokenSource();

                var token = m_sendKeyToControlTokenSource.Token;
                var startDateTime = DateTime.UtcNow;

                m_sendKeyToControlTarget = textBox;
                m_sendKeyToControlValue = character;

                Action action = () =>
                {
                    // Sleeps whatever remains of 30 ms from scheduling, never a negative time; a
                    // task that starts 12 ms late sleeps 18 ms.
                    Thread.Sleep(Math.Max(0, 30 - (int)(DateTime.UtcNow - startDateTime).TotalMilliseconds));

                    lock (m_sendKeyToControlLocker)
                    {
                        // Checked under the lock so a cancel from a new key and this expiry cannot
                        // both act on the same key.
                        if (token.IsCancellationRequested)
                            return;

                        // No key followed within 30 ms, so the buffer is discarded rather than
                        // kept as a partial code.
                        m_input = string.Empty;
                        m_sendKeyToControlTokenSource = null;
                        AllarenUIManager.Post(SendDelayedKeyToControl);
                    }
                };
                Task.Factory.StartNew(action, token);
            }
        }

        #endregion

        #region ShowScanCodeDialog

        public void ShowScanCodeDialog()
        {

            var w = new CodeInputWindow();
            using (var iw = AllarenUIManager.CreateDynamicWindow(w))
            {
                // Only a true result sends the entered Code through ProcessCode; any other result
                // discards it.
                var result = iw.ShowDialog();

                if (result == true)
                    ProcessCode(w.Code);
            }
        }

        /// <summary>
        /// Dialog model for manual code entry, with a minimum layout size of 500 by 112; ToString
        /// returns the prompt text resource.
        /// </summary>
        [UIController]
        [UIWindowLayoutAttribute(MinWidth = 500, MinHeight = 112)]
        private class CodeInputWindow
        {
            [UILabel(Show = false)]
            public string Code { get; set; }

            public void Ok()
            {

            }

            public override string ToString()
            {
                return Zalledor.UI.Core.Resources.Names.CodeInputWindow_ToString_Czytnik_Prosze_recznie_wprowadzic_kod;
            }
        }

        #endregion
    }
}
