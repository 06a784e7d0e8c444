/*
 * Top-level phone view model. It wraps the voip object, cast to Phone, and mirrors the active line
 * and its calls for binding. When the phone reports a change to its lines, the active line becomes
 * SelectedLine and its call-change event is hooked. Each call change then rebuilds Calls on the UI
 * thread: every call model is mapped to the view model for its concrete type, and the line's
 * active call is selected again. When the user picks a call, it is written back as the line's
 * active call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VPhone.Commands;
using VPhone.Framework;
using FenraNix.UI.Components;
using VPhone.Logic.Voip;

namespace VPhone.ViewModels
{
    public class PhoneViewModel : MyViewModelBase
    {
        public Phone Model { get; }

        IList<PhoneCallBaseViewModel> _calls = new List<PhoneCallBaseViewModel>();
        bool _callEnabled = true;

        public ItemCollection<PhoneLineViewModel> Lines { get; }

        PhoneLineViewModel _selectedLine;

        public PhoneLineViewModel SelectedLine
        {
            get { return _selectedLine; }
            set { SetValue( () => SelectedLine, ref _selectedLine, value); }
        }

        public IList<PhoneCallBaseViewModel> Calls
        {
            get { return _calls; }
            private set { SetValue("Calls", ref _calls, value); }
        }

        PhoneCallBaseViewModel _selectedCall;
        public PhoneCallBaseViewModel SelectedCall
        {
            get { return _selectedCall; }
            set
            {
                // When SetValue reports a change, the model of the new selection becomes the
                // line's active call. A null selection leaves ActiveCall unchanged.
                if (SetValue("SelectedCall", ref _selectedCall, value))
                {
                    var line = SelectedLine.Model;
                    if (line != null && _selectedCall != null)
                        line.ActiveCall = this._selectedCall.Model;
                }
            }
        }

        public bool CallEnabled
        {
            get { return _callEnabled; }
            set { SetValue(() => CallEnabled, ref _callEnabled, value); }
        }

        bool _transferCallEnabled;

        public bool TransferCallEnabled
        {
            get { return _transferCallEnabled; }
            set { SetValue(() => TransferCallEnabled, ref _transferCallEnabled, value); }
        }

        #region Commands
        RelayCommand<PhoneLineViewModel> _openLine;
        public RelayCommand<PhoneLineViewModel> OpenPhoneLineCommand
        {
            get
            {
                return _openLine ?? (_openLine = new RelayCommand<PhoneLineViewModel>(delegate (PhoneLineViewModel line)
                {
                    Model.OpenPhoneLine(line.Model);
                }));
            }
        }

        RelayCommand<PhoneLineViewModel> _closeLine;
        public RelayCommand<PhoneLineViewModel> ClosePhoneLineCommand
        {
            get
            {
                return _closeLine ?? (_closeLine = new RelayCommand<PhoneLineViewModel>(delegate (PhoneLineViewModel line)
                {
                    Model.ClosePhoneLine(line.Model);
                }));
            }
        }

        RelayCommand<PhoneLineViewModel> _removePhoneLine;
        public RelayCommand<PhoneLineViewModel> RemovePhoneLineCommand
        {
            get
            {
                return _removePhoneLine ?? (_removePhoneLine = new RelayCommand<PhoneLineViewModel>(delegate (PhoneLineViewModel line)
                {
                    // Unlike ClosePhoneLineCommand, this both closes the line and removes its view
                    // model from Lines.
                    Model.ClosePhoneLine(line.Model);
                    Lines.Remove(line);
                }));
            }
        }


        #endregion
        public PhoneViewModel(IAllarenVoip voip)
        {
            AllarenGuard.ArgumentNotNull(voip, "voip");

            this.Lines = new ItemCollection<PhoneLineViewModel>(this);
            this.Calls = new ItemCollection<PhoneCallBaseViewModel>(this);

            // A direct cast, so any IAllarenVoip that is not a Phone throws InvalidCastException
            // here.
            this.Model = (Phone)voip;

            this.Model.LinesCollecionChanged += LinesCollectionChanged;
        }

        /// <summary>
        /// Only the active line gets a new view model and a handler; the same line never holds
        /// more than one subscription.
        /// </summary>
        private void LinesCollectionChanged(object sender, EventArgs e)
        {
            var line = this.Model.ActiveLine;
            if (line != null)
            {
                // A new wrapper is created on each change, even for the same line, and it replaces
                // the previous selection.
                this.SelectedLine = new PhoneLineViewModel(line);
                line.PhoneCallsChanged -= Phone_PhoneCallsChanged;
                line.PhoneCallsChanged += Phone_PhoneCallsChanged;
            }
        }

        private void Phone_PhoneCallsChanged(object sender, EventArgs e)
        {
            // The rebuild and the window activation both run through CallOnUIThread, so the bound
            // Calls list changes on the UI thread.
            CallOnUIThread(delegate
            {
                var line = sender as PhoneLine;
                if (line != null)
                {
                    // Every call gets a newly created view model, so state kept only in the view
                    // model is rebuilt from the model. For example, a StandardPhoneCallViewModel
                    // copies CallerIdentity from the model, or looks it up again if the model has
                    // none.
                    this.Calls = line.PhoneCalls.Select(
                        x =>
                        {
                            // Types are tested in this order. A call of any other type throws
                            // NotSupportedException, which aborts the whole rebuild.
                            if (x is StandardPhoneCall)
                                return (PhoneCallBaseViewModel)new StandardPhoneCallViewModel(
                                    x as StandardPhoneCall);
                            if (x is SecretaryPhoneCall)
                                return new SecretaryPhoneCallViewModel(x as SecretaryPhoneCall);
                            if (x is ConferencePhoneCall)
                                return new ConferencePhoneCallViewModel(x as ConferencePhoneCall);

                            throw new NotSupportedException();
                        }).ToList();
                    // Selects the view model that wraps the line's active call, or null when none
                    // matches.
                    this.SelectedCall = this.Calls.FirstOrDefault(x => x.Model == line.ActiveCall);
                }

                try
                {
                    System.Windows.Application.Current.MainWindow.Activate();
                }
                catch { }
            });
        }
    }
}
