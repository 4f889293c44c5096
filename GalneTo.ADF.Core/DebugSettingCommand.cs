/*
 * Turns the logging switch in Cache on or off through a CSLA command, so the change happens
 * wherever DataPortal_Execute runs rather than in the caller. Execute stores the flag, sends the
 * command through the portal and returns Result from the returned instance.
 */
using System;
using Csla;

namespace GalneTo.ADF.Core
{
    [Serializable]
    public class DebugSettingCommand : Csla.CommandBase
    {
        public static bool CanExecuteCommand()
        {
            return true;
        }

        private bool _Result;
        public bool Result
        {
            get { return _Result; }
        }

        private bool _DebugIndicator;
        public bool DebugIndicator
        {
            get { return _DebugIndicator; }
            set { _DebugIndicator = value; }
        }

        #region Before/After Server

        private void BeforeServer(bool debugIndicator)
        {
            _DebugIndicator = debugIndicator;
        }

        private void AfterServer() { }

        #endregion

        public static bool Execute(bool debugIndicator)
        {
            DebugSettingCommand cmd = new DebugSettingCommand();
            cmd.BeforeServer(debugIndicator);
            // The portal returns the executed command, possibly a copy, so cmd is reassigned
            // before Result is read.
            cmd = Csla.DataPortal.Execute<DebugSettingCommand>(cmd);
            cmd.AfterServer();
            return cmd.Result;
        }

        private DebugSettingCommand()
        {
        }

        protected override void DataPortal_Execute()
        {
            // true calls SetApplicationLoggingOn and false calls SetApplicationLoggingOff; there
            // is no case that leaves the setting untouched.
            if (_DebugIndicator)
            {
                Cache.SetApplicationLoggingOn();
            }
            else
            {
                Cache.SetApplicationLoggingOff();
            }

            // Result is true for either flag value, so it only confirms the command ran.
            _Result = true;
        }
    }
}
