/*
 * Represents a task object beneath the controller in the provider's object tree. Besides
 * get_VariableNames and CreateVariable, which serve variables backed by the controller's static
 * maps, its overrides throw NotImplementedException, FinalInitialize included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.LanroNor.NextageOpen
{
    [ComVisible(false)]
    [Serializable]
    public class CaoManagedProvTask : CaoManagedProvTaskBase
    {
        public CaoManagedProvTask()
            : base()
        {
            //not implemented
        }

        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        protected override void DisposeManagedObjects()
        {
            //not implemented
        }

        protected override void DisposeUnmanagedObjects()
        {
            //not implemented
        }

        public override int Attribute
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Delete(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override string FileName
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override string Help
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object ID
        {
            get
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
            set
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
        }

        public override void Start(int lMode, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Stop(int lMode, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Keeps the systemVariableMap keys whose ParentObject is Task and returns their names as a
        /// string[] boxed as object; bstrOption is ignored. No task entries give an empty array,
        /// and user variables are not listed.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> variableNames = new List<string>();

            foreach (SystemVariableInfo variableInfo in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (variableInfo.ParentObject == ParentObjectType.Task)
                {
                    variableNames.Add(variableInfo.Name);
                }
            }

            return variableNames.ToArray();
        }

        /// <summary>
        /// Any name and option yield a fresh variable; the variable's own FinalInitialize checks
        /// the name against the map for a Task parent.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
    }
}
