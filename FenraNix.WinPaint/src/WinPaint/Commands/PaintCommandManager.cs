/*
 * Keeps one command instance per command type and maps keyboard shortcuts to command types, so a
 * key press resolves first to a type and then to the instance. Registering stores a command under
 * its runtime type, replacing an earlier instance of that type, and binds each given key to that
 * type, taking it from any type that held it. Removing a command keeps its keys bound; they then
 * resolve to null. CreateDefaultManager builds the standard set, adding one EffectCommand per
 * usable filter type found by reflection.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using FenraNix.Utils;

namespace FenraNix.WinPaint.Commands
{
    public class PaintCommandManager
    {
        // Properties

        public IEnumerable<Type> CommandsTypes => m_commands.Keys;
        public IEnumerable<PaintCommand> Commands => m_commands.Values;

        /// <summary>
        /// An unregistered type yields null rather than an exception.
        /// </summary>
        public PaintCommand this[Type commandType]
        {
            get
            {
                Guard.ArgumentNotNull(commandType, nameof(commandType));

                return m_commands.TryGetValueDefault(commandType);
            }
            // Private, so only RegisterCommand adds instances, always under their own runtime
            // type.
            private set
            {
                Guard.ArgumentNotNull(commandType, nameof(commandType));
                Guard.ArgumentNotNull(value, nameof(value));

                m_commands[commandType] = value;
            }
        }
        /// <summary>
        /// An unbound key, or one whose type was removed, yields null.
        /// </summary>
        public PaintCommand this[Keys commandShortcut]
        {
            get
            {
                var commandType = m_shortcuts.TryGetValueDefault(commandShortcut);
                if (commandType == null)
                    return null;
                return this[commandType];
            }
        }

        // Methods

        public void RegisterCommand(PaintCommand command, params Keys[] shortcuts)
        {
            Guard.ArgumentNotNull(command, nameof(command));

            this[command.GetType()] = command;
            foreach (var item in shortcuts)
                RegisterShortcut(item, command.GetType());
        }
        public void RemoveCommand(Type commandType)
        {
            Guard.ArgumentNotNull(commandType, nameof(commandType));

            m_commands.Remove(commandType);
        }

        /// <summary>
        /// A null type unbinds the key; Keys.None is refused with an ArgumentException.
        /// </summary>
        public void RegisterShortcut(Keys key, Type commandType)
        {
            if (key == Keys.None)
                throw new System.ArgumentException();

            if (commandType == null)
                m_shortcuts.Remove(key);
            else
                m_shortcuts[key] = commandType;
        }
        /// <summary>
        /// Scans every binding; a type with no keys gets an empty array.
        /// </summary>
        public Keys[] GetCommandShortcuts(Type commandType)
        {
            Guard.ArgumentNotNull(commandType, nameof(commandType));

            return m_shortcuts
                .Where(i => i.Value == commandType)
                .Select(i => i.Key)
                .ToArray();
        }

        public static PaintCommandManager CreateDefaultManager()
        {
            var manager = new PaintCommandManager();

            // Default commands
            manager.RegisterCommand(new UndoCommand(), Keys.Control | Keys.Z);
            manager.RegisterCommand(new RedoCommand(), Keys.Control | Keys.Y);

            manager.RegisterCommand(new CutCommand(), Keys.Control | Keys.X);
            manager.RegisterCommand(new CopyCommand(), Keys.Control | Keys.C);
            manager.RegisterCommand(new PasteCommand(), Keys.Control | Keys.V);

            manager.RegisterCommand(new ImportCommand(), Keys.Control | Keys.O);
            manager.RegisterCommand(new ExportCommand(), Keys.Control | Keys.S);

            manager.RegisterCommand(new SwitchToViewCommand(), Keys.Shift | Keys.Control | Keys.P);
            // Modifier flags are ORed into distinct Keys values, so Shift+Ctrl+S does not clash
            // with Export's Ctrl+S.
            manager.RegisterCommand(new SwitchToSelectCommand(), Keys.Shift | Keys.Control | Keys.S);
            manager.RegisterCommand(new SwitchToColorPickerCommand(), Keys.Shift | Keys.Control | Keys.C);
            manager.RegisterCommand(new SwitchToDrawCommand(), Keys.Shift | Keys.Control | Keys.D);

            // No keys are given, so the params array is empty and no shortcut is bound.
            manager.RegisterCommand(new ChangeSizeCommand());
            manager.RegisterCommand(new CropToSelectionCommand());
            manager.RegisterCommand(new FlipHorizontalCommand());
            manager.RegisterCommand(new FlipVerticalCommand());
            manager.RegisterCommand(new Rotate90Command());
            manager.RegisterCommand(new Rotate180Command());
            manager.RegisterCommand(new Rotate270Command());

            manager.RegisterCommand(new SelectAllCommand(), Keys.Control | Keys.A);
            manager.RegisterCommand(new ClearSelectionCommand(), Keys.Control | Keys.E);
            manager.RegisterCommand(new RectangleSelectCommand());

            manager.RegisterCommand(new SwitchToPenCommand(), Keys.Alt | Keys.P);
            manager.RegisterCommand(new SwitchToLineCommand(), Keys.Alt | Keys.L);
            manager.RegisterCommand(new SwitchToFillCommand(), Keys.Alt | Keys.F);
            manager.RegisterCommand(new SwitchToRectangleCommand(), Keys.Alt | Keys.R);
            manager.RegisterCommand(new SwitchToEllipseCommand(), Keys.Alt | Keys.E);
            manager.RegisterCommand(new SwitchToTextCommand(), Keys.Alt | Keys.T);

            manager.RegisterCommand(new ChangeFontCommand(), Keys.Control | Keys.Shift | Keys.F);
            manager.RegisterCommand(new ChangeForeColorCommand(), Keys.Control | Keys.Shift | Keys.D1);
            manager.RegisterCommand(new ChangeBackColorCommand(), Keys.Control | Keys.Shift | Keys.D2);
            manager.RegisterCommand(new SwitchColorsCommand(), Keys.Control | Keys.Shift | Keys.R);
            manager.RegisterCommand(new ChangePenSizeCommand(), Keys.Control | Keys.Shift | Keys.K);

            // Two bindings each, for the numeric keypad keys and the main keyboard plus and minus
            // keys.
            manager.RegisterCommand(new ZoomInCommand(), Keys.Control | Keys.Add, Keys.Control | Keys.Oemplus);
            manager.RegisterCommand(new ZoomOutCommand(), Keys.Control | Keys.Subtract, Keys.Control | Keys.OemMinus);
            manager.RegisterCommand(new AutoZoomCommand(), Keys.Control | Keys.D0);

            // Effect commands
            foreach (var type in typeof(FenraNix.Drawing.Filters.IFilter<Drawing.Rgb>).Assembly.GetTypes())
            {
                // A type qualifies as a non-abstract class implementing IFilter<Rgb> with a public
                // parameterless constructor, which EffectCommand's new() constraint requires;
                // namespaces starting with FenraNix.Drawing.Filters.Paint are skipped.
                if (type.IsClass && typeof(FenraNix.Drawing.Filters.IFilter<Drawing.Rgb>).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null && !type.Namespace.StartsWith("FenraNix.Drawing.Filters.Paint"))
                {
                    // MakeGenericType closes EffectCommand<> over the found type at run time, so
                    // each filter becomes its own command type and registry key.
                    var command = (PaintCommand)Activator.CreateInstance(typeof(EffectCommand<>).MakeGenericType(type));
                    manager.RegisterCommand(command);
                }
            }

            return manager;
        }

        // Members

        private Dictionary<Type, PaintCommand> m_commands = new Dictionary<Type, PaintCommand>();
        /// <summary>
        /// Keys map to types, not instances, so replacing a command's instance keeps its shortcuts
        /// working.
        /// </summary>
        private Dictionary<Keys, Type> m_shortcuts = new Dictionary<Keys, Type>();
    }
}
