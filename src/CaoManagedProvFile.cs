/*
 * Supplies the file object the controller's CreateFile returns, and files nested under it through
 * its own CreateFile. Like the extension, it filters the controller's shared static
 * system-variable map for File-level names and creates fresh variable objects. Its initialize hook
 * and the other file operations and properties throw NotImplementedException when reached, and its
 * dispose hooks have nothing to release.
 */
using System;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.LanroNor.NextageOpen
{
    [Serializable()]
    [ComVisible(false)]
    public class CaoManagedProvFile : CaoManagedProvFileBase
    {
        /// <summary>
        /// The class declares no fields, so construction sets nothing up beyond what the base class
        /// does.
        /// </summary>
        public CaoManagedProvFile()
        { }

        #region member functions

        protected override void FinalInitialize( string bstrName, string bstrOption, CaoManagedProvBase parent )
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        /// <summary>
        /// No fields are held, so there is nothing managed to release.
        /// </summary>
        protected override void DisposeManagedObjects()
        { }

        protected override void DisposeUnmanagedObjects()
        { }

        #endregion

        #region interface functions

        public override int Attribute
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override void Copy(string bstrName, string bstrOption)
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        public override object DateCreated
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override object DateLastAccessed
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override object DateLastModified
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override void Delete(string bstrOption)
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        protected override object FinalExecute(string bstrCommand, object vntParam)
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        public override string Help
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override object ID
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); }
          set { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override void Move(string bstrName, string bstrOption)
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        public override string Path
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override string Run(string bstrOption)
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        public override int Size
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override string Type
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override object Value
        { get { throw new System.NotImplementedException("The method or operation is not implemented."); }
          set { throw new System.NotImplementedException("The method or operation is not implemented."); } }

        public override object get_FileNames(string bstrOption)
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        /// <summary>
        /// Enumerates the shared map built by the first controller constructor and keeps entries
        /// whose parent type is File; the controller's initializer registers Controller-level names
        /// only, so with those entries the result is an empty array. bstrOption plays no part in
        /// the result, and a controller must have been constructed first so the map exists.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            System.Collections.Generic.List<string> variableNames = new System.Collections.Generic.List<string>();

            foreach ( SystemVariableInfo svi in CaoManagedProvController.systemVariableMap.Keys )
            {
                if ( svi.ParentObject == ParentObjectType.File )
                    variableNames.Add( svi.Name );
            }

            return variableNames.ToArray();
        }

        /// <summary>
        /// Returns a new file object of this same class for any name and option, so nested files
        /// behave exactly like this one.
        /// </summary>
        protected override CaoManagedProvFileBase CreateFile( string name, string option )
        {
            return new CaoManagedProvFile();
        }

        /// <summary>
        /// Creates a new variable object regardless of name and option.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable( string name, string option )
        {
            return new CaoManagedProvVariable();
        }

        #endregion
    }
}
