/*
 * Provides the command object that the controller's CreateCommand returns for any requested name.
 * It declares no fields, so its initialize and dispose hooks have nothing to set up or release.
 * Each of its CAO command properties and methods throws NotImplementedException when reached.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.LanroNor.NextageOpen
{
    [Serializable()]
    [ComVisible(false)]
    public class CaoManagedProvCommand : CaoManagedProvCommandBase
    {
        #region member functions

        /// <summary>
        /// The name, option and parent passed in are not kept, so a command object carries no state
        /// from its creation.
        /// </summary>
        protected override void FinalInitialize( string bstrName, string bstrOption, CaoManagedProvBase parent )
        { }

        /// <summary>
        /// The class declares no fields of its own, so there is nothing managed or unmanaged to
        /// release here.
        /// </summary>
        protected override void DisposeManagedObjects()
        { }

        protected override void DisposeUnmanagedObjects()
        { }

        #endregion

        #region interface functions

        public override int Attribute
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override void Cancel()
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        public override object Execute( int lOption )
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        public override string Help
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override object ID
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); }
          set { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override object Parameters
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); }
          set { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override int State
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override int Timeout
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); }
          set { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        #endregion
    }
}
