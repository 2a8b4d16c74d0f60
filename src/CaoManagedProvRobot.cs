/*
 * Represents a robot object beneath the controller in the provider's object tree. Its working
 * members serve variables: get_VariableNames lists the system variable names that the controller's
 * static systemVariableMap files under robots. CreateVariable supplies CaoManagedProvVariable
 * objects, which then check their own names against the controller's maps. The remaining
 * overrides, FinalInitialize included, throw NotImplementedException when called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.LanroNor.NextageOpen
{
    /// <summary>
    /// ComVisible(false) keeps this type from being exposed to COM directly, unlike the message
    /// class.
    /// </summary>
    [ComVisible(false)]
    [Serializable]
    public class CaoManagedProvRobot : CaoManagedProvRobotBase
    {
        public CaoManagedProvRobot()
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

        public override void Accelerate(int lAxis, float fAccel, float fDecel)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override int Attribute
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Change(string bstrName)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Chuck(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Drive(int lNo, float fMov, string bstrOpt)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void GoHome()
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Halt(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override string Help
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Hold(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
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

        public override void Move(int lComp, object vntPose, string bstrOpt)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Rotate(object vntRotSuf, float fDeg, object vntPivot, string bstrOpt)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Speed(int lAxis, float fSpeed)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Unchuck(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Unhold(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_VariableNames(string bstrOption)
        {
            List<string> variableNames = new List<string>();

            // Only the keys of systemVariableMap are walked, so names held in userVariableMap are
            // not listed by this method.
            foreach (SystemVariableInfo variableInfo in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (variableInfo.ParentObject == ParentObjectType.Robot)
                {
                    variableNames.Add(variableInfo.Name);
                }
            }

            // The array follows the order in which the map enumerates its keys.
            return variableNames.ToArray();
        }

        /// <summary>
        /// Returns a new, unconfigured variable for any name and option, and passes neither
        /// argument on. The variable's FinalInitialize later reads its own Name and Parent and
        /// throws if the name is absent from the matching map, so an unknown name is refused there
        /// rather than here.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
    }
}
