/*
 * Runs a CSLA command through the data portal whose server step only sets Result to true. Execute
 * therefore returns true once the round trip completes. It carries no data and changes no shared
 * state.
 */
using System;
using Csla;

namespace GalneTo.ADF.Core
{
    [Serializable]
    public class CSLALoggingCommand : Csla.CommandBase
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

        
        #region Before/After Server

        private void BeforeServer()
        {

        }

        private void AfterServer() { }

        #endregion

        public static bool Execute()
        {
            CSLALoggingCommand cmd = new CSLALoggingCommand();
            cmd.BeforeServer();
            // The portal hands back the executed command, which can be a different instance, so
            // cmd is reassigned; reading the old reference would give a Result of false.
            cmd = Csla.DataPortal.Execute<CSLALoggingCommand>(cmd);
            cmd.AfterServer();
            return cmd.Result;
        }

        private CSLALoggingCommand()
        {
        }

        protected override void DataPortal_Execute()
        {
            _Result = true;
        }
    }
}
