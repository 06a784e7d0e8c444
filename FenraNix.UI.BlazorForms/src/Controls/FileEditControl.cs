/*
 * A Blazor file-picker control that renders a file input inside an input group and, through
 * JavaScript interop, receives the user's selection, checks its size and turns it into a
 * UIFileSource value. After each render that captured the input element, the control registers a
 * ScriptObject with the script side, which calls back NotifyChange and so OnFilesSelected. With
 * AutoLoad the file is copied into memory while a progress label is shown; otherwise the value
 * reads the file only when asked. Download and clear buttons appear next to the input once a value
 * exists, and loading also locks the input as read-only.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using FenraNix.UI.BlazorForms.Files;
using FenraNix.UI.BlazorForms.Resources;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.Utils;

namespace FenraNix.UI.BlazorForms.Controls
{
    public class FileEditControl : InputControl, IFileEditControl, IDisposable
    {
        /// <summary>
        /// Kept apart from _isReadOnly so that RefreshReadOnly can combine the two without losing
        /// the read-only state the caller set.
        /// </summary>
        private bool _isLoading;
        private bool _isReadOnly;
        /// <summary>
        /// Label text shown in place of the file name while IsLoading is true.
        /// </summary>
        private string? _loadingText;
        /// <summary>
        /// Set when a render captures a new input element, so the next OnAfterRenderAsync runs the
        /// script init exactly once for it.
        /// </summary>
        private bool _inputFileElementNeedInit;
        private ElementReference _inputFileElement;
        /// <summary>
        /// Created on the first init and reused for later ones; released in Dispose.
        /// </summary>
        private IDisposable? _scriptObjectReference;

        /// <summary>
        /// When true a chosen file is copied into memory at once; when false the value wraps the
        /// file's stream and reads it later.
        /// </summary>
        public bool AutoLoad { get; set; } = true;

        /// <summary>
        /// 20 KB: used as the copy buffer size when loading and as the message size for the remote
        /// stream.
        /// </summary>
        private int MaxMessageSize => 20 * 1024;
        private int MaxBufferSize => 20 * 1024;
        private IJSRuntime JsRuntime => Component.JsRuntime;

        public new UIFileSource? Value
        {
            // Held as the editor's value, compared by reference, so assigning a new UIFileSource
            // with the same content still raises a change.
            get => (UIFileSource?)base.Value;
            set => base.Value = value;
        }
        protected override bool ReadonlyAsDisabled => true;

        public bool ReadOnly
        {
            get => _isReadOnly;
            set
            {
                // Only a real change calls RefreshReadOnly, so assigning the same value does not
                // touch the base state.
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    RefreshReadOnly();
                }
            }
        }
        private bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (SetValue(ref _isLoading, value))
                {
                    _isLoading = value;
                    RefreshReadOnly();
                }
            }
        }

        public int MaximumFileLength { get; set; }
        public string Filter { get; set; }

        /// <summary>
        /// The label follows the input and points at it by Id, showing "Choose file" with no value,
        /// the file name with one, and _loadingText while loading.
        /// </summary>
        protected override void RenderInput(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            builder.AddAttribute("class", "custom-file");

            base.RenderInput(builder);

            builder.OpenElement("label");
            builder.AddAttribute("class", "custom-file-label");
            builder.AddAttribute("for", Id);
            builder.AddContent(!IsLoading ? Value?.FileName ?? "Choose file" : _loadingText);
            builder.CloseElement();

            builder.CloseElement();
        }
        protected override void RenderInputAttributes(DynamicRenderTreeBuilder builder)
        {
            base.RenderInputAttributes(builder);
            // Each capture flags the element for script init, so a replaced element is registered
            // again after the next render.
            builder.AddElementReferenceCapture(x =>
            {
                _inputFileElement = x;
                _inputFileElementNeedInit = true;
            });
        }
        protected override void ResolveAttributes(BlazorWebControlAttributes attributes)
        {
            base.ResolveAttributes(attributes);

            // Turns a filter such as "*.png;*.jpg" into ".png,.jpg" for the accept attribute.
            if (!string.IsNullOrEmpty(Filter))
            {
                var v = Filter;
                v = v.Replace("*", "");
                v = v.Replace(";", ",");
                attributes.Add("accept", v);
            }
            else
                attributes.Skip(1);
        }
        protected override Action<DynamicRenderTreeBuilder> GetInputGroupAppend()
        {
            // Returns null without a value, so InputControl renders no append group at all.
            return Value != null ? builder =>
            {
                builder.OpenElement("button");
                builder.AddAttribute("onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDownload));
                builder.AddAttribute("class", "btn btn-outline-secondary");
                builder.AddAttribute("type", "button");
                // A tabindex of -1 keeps the buttons out of the keyboard tab order.
                builder.AddAttribute("tabindex", "-1");
                builder.AddContent(Strings.Download);
                builder.CloseElement();

                // Checks only the public ReadOnly, so clear is also offered while loading.
                if (!ReadOnly)
                {
                    builder.OpenElement("button");
                    builder.AddAttribute("onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClear));
                    builder.AddAttribute("class", "btn btn-outline-secondary");
                    builder.AddAttribute("type", "button");
                    builder.AddAttribute("tabindex", "-1");
                    builder.AddContent("x");
                    builder.CloseElement();
                }
            } : null;
        }

        protected override string GetControlClassName()
        {
            return "custom-file-input";
        }
        protected override string GetInputType()
        {
            return "file";
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (_inputFileElementNeedInit)
            {
                _inputFileElementNeedInit = false;
                _scriptObjectReference ??= DotNetObjectReference.Create(new ScriptObject(this));
                // Hands the script both the input element and the callback object it will use for
                // NotifyChange.
                await JsRuntime.InvokeVoidAsync("FenraNix.InputFile.init", _inputFileElement, _scriptObjectReference);
            }
        }

        private class ScriptObject
        {
            private FileEditControl Owner { get; }

            public ScriptObject(FileEditControl owner)
            {
                Owner = owner;
            }

            [JSInvokable]
            public Task NotifyChange(FileListEntryImpl[] files)
            {
                foreach (var file in files)
                    file.Owner = Owner;

                Owner.OnFilesSelected(files);
                return Task.CompletedTask;
            }
        }
        #region Hotkey

        protected override System.Collections.Generic.IList<UIKey> GetHotkeysCore()
        {
            return new System.Collections.Generic.List<UIKey>()
            {
                UIKey.Delete
            };
        }
        protected internal override bool ProcessHotkey(UIKey hotkey)
        {
            // Delete is consumed even when read-only, so the base class never sees it.
            switch (hotkey)
            {
                case UIKey.Delete:
                    if (!ReadOnly)
                        OnClear();
                    return true;
                default:
                    return base.ProcessHotkey(hotkey);
            }
        }

        private void RefreshReadOnly()
        {
            // The base input is locked while either flag is set, e.g. an editable control becomes
            // read-only during a load and editable again when IsLoading returns to false.
            base.ReadOnly = _isReadOnly || _isLoading;
        }
        private void OnClear()
        {
            Value = null;
        }
        private async void OnDownload()
        {
            try
            {
                if (Value != null)
                {
                    _loadingText = Strings.FileEditControl_Preparing;
                    IsLoading = true;
                    // Yields once before the save request so the loading state set just above can
                    // be rendered first.
                    await Task.Delay(1);

                    await Section.ExecuteLinkAsync(new UIFileSaveRequest(Value));
                }
            }
            catch (Exception ex)
            {
                // Any failure of the save request is shown to the user, and finally still clears
                // IsLoading.
                await Section.ShowExceptionAsync(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }
        private async void OnFilesSelected(FileListEntryImpl[] files)
        {
            // Only the first entry is used; an empty list clears the value.
            var file = files.FirstOrDefault();

            if (file == null)
            {
                Value = null;
                return;
            }

            var maximumFileLength = 16 * 1024 * 1024;
            // 16 MB is a hard cap, and a positive MaximumFileLength can lower it. With
            // MaximumFileLength 1 MB a 2 MB file is refused and the message names 1 MB. With
            // MaximumFileLength 32 MB a 20 MB file is still refused, and the message names 16 MB,
            // the smaller of the two.
            if (MaximumFileLength > 0 && file.Size > MaximumFileLength || file.Size > maximumFileLength)
            {
                if (MaximumFileLength > 0)
                    maximumFileLength = Math.Min(maximumFileLength, MaximumFileLength);

                await Section.ExecuteLinkAsync(new UIMessage(UIMessageType.Error, string.Format(CultureInfo.InvariantCulture, Strings.FileEditControl_MaximumFileLength, ((long)maximumFileLength).GetSizeString())));
                return;
            }

            if (!AutoLoad)
                Value = new UIFileSource(file.Name, () => file.Data);

            else
            {
                IsLoading = true;
                try
                {
                    Prepare();

                    // Each data-read notification updates the progress label, so it advances while
                    // the copy runs.
                    file.OnDataRead += (s, e) => Prepare();
                    var ms = new MemoryStream();
                    await using (var stream = file.Data)
                    {
                        // The whole file is copied into memory in 20 KB chunks, and the memory
                        // stream is rewound so that readers start at the beginning.
                        await stream.CopyToAsync(ms, MaxMessageSize);
                        ms.Seek(0, SeekOrigin.Begin);

                        // The returned factory gives the same MemoryStream on every call.
                        Value = new UIFileSource(file.Name, () => ms);
                    }
                }
                catch (Exception ex)
                {
                    await Section.ShowExceptionAsync(ex);
                }
                finally
                {
                    // The label text is cleared on success and on failure alike before the input
                    // is unlocked.
                    _loadingText = null;
                    IsLoading = false;
                }
            }

            void Prepare()
            {
                // Shows progress as a whole percent, e.g. 5 MB read of 10 MB gives "name (50%)";
                // StateHasChanged is run through InvokeAsync so the label refreshes.
                _loadingText = $"{file.Name} ({(100d * file.Data.Position / file.Size):0}%)";
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Left empty so the input's own change event does not set Value; the selection arrives
        /// through NotifyChange.
        /// </summary>
        protected override void OnValueChangingCore(ChangeEventArgs e)
        {
        }
        #endregion
        #region Files

        internal Stream OpenFileStream(FileListEntryImpl file)
        {
            // Uses the shared-memory stream when the runtime supports it, else the remote stream
            // with 20 KB message and buffer sizes.
            return SharedMemoryFileListEntryStream.IsSupported(JsRuntime)
                ? new SharedMemoryFileListEntryStream(JsRuntime, _inputFileElement, file)
                : new RemoteFileListEntryStream(JsRuntime, _inputFileElement, file, MaxMessageSize, MaxBufferSize);
        }
        internal async Task<FileListEntryImpl> ConvertToImageFileAsync(FileListEntryImpl file, string format, int maxWidth, int maxHeight)
        {
            // Script makes a resized image file from an existing entry; the new entry gets this
            // control as Owner, as NotifyChange does for selected files.
            var f = await JsRuntime.InvokeAsync<FileListEntryImpl>("FenraNix.InputFile.toImageFile", _inputFileElement, file.Id, format, maxWidth, maxHeight);
            f.Owner = this;
            return f;
        }
        #endregion

        void IDisposable.Dispose()
        {
            _scriptObjectReference?.Dispose();
        }
    }
}
