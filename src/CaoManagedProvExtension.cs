/*
 * Supplies the extension object created by the controller's CreateExtension. It lists
 * extension-level system variables from the controller's shared static map and creates variable
 * objects, while its initialize hook and its other CAO members throw NotImplementedException when
 * reached.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.LanroNor.NextageOpen
{
    [Serializable()]
    [ComVisible(false)]
    public class CaoManagedProvExtension : CaoManagedProvExtensionBase
    {
        public CaoManagedProvExtension()
        { }

        #region member functions

        protected override void FinalInitialize( string bstrName, string bstrOption, CaoManagedProvBase parent )
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        protected override void DisposeManagedObjects()
        { }

        protected override void DisposeUnmanagedObjects()
        { }

        #endregion

        #region interface functions

        public override int Attribute
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        protected override object FinalExecute(string bstrCommand, object vntParam)
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        public override string Help
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override object ID
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); }
          set { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        /// <summary>
        /// Reads the static map that a controller constructor builds, so a controller must exist
        /// first; the controller's initializer registers only Controller-level entries, so with
        /// those entries this yields an empty array.
        /// </summary>
        public override object get_VariableNames( string bstrOption )
        {
            System.Collections.Generic.List<string> variableNames = new System.Collections.Generic.List<string>();

            foreach ( SystemVariableInfo svi in CaoManagedProvController.systemVariableMap.Keys )
            {
                if ( svi.ParentObject == ParentObjectType.Extension )
                    variableNames.Add( svi.Name );
            }

            return variableNames.ToArray();
        }

        /// <summary>
        /// Name and option are ignored; each call returns a new variable object.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable( string name, string option )
        {
            return new CaoManagedProvVariable();
        }

        #endregion
    }
}
