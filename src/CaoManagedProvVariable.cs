/*
 * Implements one named variable attached to a controller, task, robot, extension or file object,
 * backed by the controller's static systemVariableMap and userVariableMap. A name that starts with
 * "@" is a system variable, and any other name is a user variable. FinalInitialize accepts the
 * variable only if the key built from the parent's type and the name is in the matching map. Reads
 * and writes of Value follow the same split: they rebuild the key, uppercase the name, and
 * dispatch first on parent type and then on name. For a controller parent, a read ends in a
 * CaoManagedProvController property or image getter, and a write converts the incoming value
 * before assigning it. An unmatched parent type or name ends in NotImplementedException.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.LanroNor.NextageOpen
{
    [ComVisible(false)]
    [Serializable]
    public class CaoManagedProvVariable : CaoManagedProvVariableBase
    {
        /// <summary>
        /// bstrName is not read; the check uses this.Name and this.Parent as already set on the
        /// object. The lookup passes the name unchanged, and only the Value paths uppercase it. A
        /// parent of an unsupported type makes GetObjectType throw InvalidOperationException before
        /// any lookup.
        /// </summary>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            if (this.Name.StartsWith("@"))
            {
                SystemVariableInfo info = new SystemVariableInfo(this.GetObjectType(), this.Name);

                if (CaoManagedProvController.systemVariableMap.ContainsKey(info))
                {
                    return;
                }
            }
            else
            {
                UserVariableInfo info = new UserVariableInfo(this.GetObjectType(), this.Name);

                if (CaoManagedProvController.userVariableMap.ContainsKey(info))
                {
                    return;
                }
            }

            // Reached only when the key is not in its map; throwing here is how an unknown
            // variable name is refused.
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

        /// <summary>
        /// Accepts any System.Array, including multi-dimensional ones, whose elements are
        /// enumerated in storage order into one flat result. Each element goes through
        /// Convert.ChangeType: object[] { 1, 2.5 } becomes { 1f, 2.5f } as float, or { 1, 2 } as
        /// int because 2.5 rounds to even. A scalar or null input raises ArgumentException, a null
        /// element InvalidCastException, and an unparsable string element FormatException.
        /// </summary>
        private T[] ConvertToArray<T>(object value)
        {
            Array array = value as Array;
            if (array != null)
            {
                return array.Cast<object>().Select(x => (T)Convert.ChangeType(x, typeof(T))).ToArray();
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// A bool passes through; anything else goes through Convert.ToInt32 and is compared with
        /// zero. So 1 and "1" give true, while 0 and null give false. 0.5 gives false because
        /// Convert.ToInt32 rounds it to 0, and 0.6 gives true. The string "true" is not parsed as a
        /// bool and makes Convert.ToInt32 throw FormatException.
        /// </summary>
        private bool ConvertToBoolean(object value)
        {
            if (value is bool)
                return (bool)value;
            else
                return Convert.ToInt32(value) != 0;
        }

        public override int Attribute
        {
            get { return 0; }
        }

        public override string Help
        {
            get { return ""; }
        }

        public override int Microsecond
        {
            get
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
        }

        /// <summary>
        /// The getter sends "@" names to the system path and others to the user path, then passes
        /// the result through ManagedCaoProvUtility.ConvertDecimalToCy; a null image payload
        /// reaches that call as null.
        /// </summary>
        public override object Value
        {
            get
            {
                object value = null;

                if (this.Name.StartsWith("@"))
                {
                    value = this.GetSystemVariableValue();
                }
                else
                {
                    value = this.GetUserVariableValue();
                }

                return ManagedCaoProvUtility.ConvertDecimalToCy(value);
            }
            // The setter forwards the value as received; each named case in the put methods does
            // its own conversion.
            set
            {
                if (this.Name.StartsWith("@"))
                {
                    this.PutSystemVariableValue(value);
                }
                else
                {
                    this.PutUserVariableValue(value);
                }
            }
        }

        /// <summary>
        /// Derives the key's parent category from the runtime type of Parent, testing each class in
        /// turn. Any other parent, including null, throws InvalidOperationException.
        /// FinalInitialize and both info getters call this, so the category is recomputed on every
        /// access.
        /// </summary>
        private ParentObjectType GetObjectType()
        {
            if (this.Parent is CaoManagedProvController)
            {
                return ParentObjectType.Controller;
            }
            else if (this.Parent is CaoManagedProvTask)
            {
                return ParentObjectType.Task;
            }
            else if (this.Parent is CaoManagedProvRobot)
            {
                return ParentObjectType.Robot;
            }
            else if (this.Parent is CaoManagedProvExtension)
            {
                return ParentObjectType.Extension;
            }
            else if (this.Parent is CaoManagedProvFile)
            {
                return ParentObjectType.File;
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Rebuilds the key from the parent type and Name, and throws NotImplementedException if
        /// systemVariableMap does not contain it at the time of the read or write.
        /// </summary>
        private SystemVariableInfo GetSystemVariableInfo()
        {
            SystemVariableInfo info = new SystemVariableInfo(this.GetObjectType(), this.Name);

            if (!CaoManagedProvController.systemVariableMap.ContainsKey(info))
            {
                throw new NotImplementedException();
            }

            return info;
        }

        private UserVariableInfo GetUserVariableInfo()
        {
            UserVariableInfo info = new UserVariableInfo(this.GetObjectType(), this.Name);

            if (!CaoManagedProvController.userVariableMap.ContainsKey(info))
            {
                throw new NotImplementedException();
            }

            return info;
        }

        private object GetSystemVariableValue()
        {
            SystemVariableInfo info = this.GetSystemVariableInfo();
            string name = info.Name.ToUpper();
            bool notImplemented = false;
            object value = null;

            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    // This cast cannot fail, because GetObjectType returns Controller only when
                    // Parent is a CaoManagedProvController.
                    CaoManagedProvController controller = (CaoManagedProvController)this.Parent;

                    switch (name)
                    {
                    case "@JOYSTICKAXES":
                        value = controller.JoyAxes;
                        break;
                    case "@JOYSTICKBUTTONS":
                        value = controller.JoyButtons;
                        break;
                    case "@JOINTNAMES":
                        value = controller.JointNames;
                        break;
                    case "@JOINTPOSITION":
                        value = controller.JointPosition;
                        break;
                    case "@JOINTVELOCITY":
                        value = controller.JointVelocity;
                        break;
                    case "@JOINTEFFORT":
                        value = controller.JointEffort;
                        break;
                    case "@ENABLEDLEFTIMAGE":
                        value = controller.EnabledLeftImage;
                        break;
                    case "@ENABLEDRIGHTIMAGE":
                        value = controller.EnabledRightImage;
                        break;
                    case "@LEFTIMAGE":
                        // The null-conditional access yields null instead of throwing when
                        // GetLeftImage returns null; the right-image case below behaves the same
                        // way.
                        value = controller.GetLeftImage()?.data;
                        break;
                    case "@RIGHTIMAGE":
                        value = controller.GetRightImage()?.data;
                        break;
                    default:
                        notImplemented = true;
                        break;
                    }
                    break;
                case ParentObjectType.Extension:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.File:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.Robot:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.Task:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                default:
                    notImplemented = true;
                    break;
            }

            if (notImplemented)
            {
                throw new NotImplementedException();
            }

            return value;
        }

        /// <summary>
        /// Uses the same key check, uppercasing and two-level switch as the system read, against
        /// userVariableMap; a parent type or name with no case leads to NotImplementedException.
        /// </summary>
        private object GetUserVariableValue()
        {
            UserVariableInfo info = this.GetUserVariableInfo();
            string name = info.Name.ToUpper();
            bool notImplemented = false;
            object value = null;

            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.Extension:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.File:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.Robot:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.Task:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                default:
                    notImplemented = true;
                    break;
            }

            if (notImplemented)
            {
                throw new NotImplementedException();
            }

            return value;
        }

        /// <summary>
        /// The writable controller names are the two joystick arrays and the two image-enable
        /// flags. The joint and image data names that are readable above have no case here, so
        /// writing them ends in NotImplementedException.
        /// </summary>
        private void PutSystemVariableValue(object value)
        {
            SystemVariableInfo info = this.GetSystemVariableInfo();
            string name = info.Name.ToUpper();
            bool notImplemented = false;

            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    CaoManagedProvController controller = (CaoManagedProvController)this.Parent;

                    switch (name)
                    {
                    case "@JOYSTICKAXES":
                        // Conversion runs before assignment, so a failing conversion throws and
                        // leaves the controller property unchanged. For example, int[] { 0, 1 }
                        // becomes float[] { 0f, 1f }, while a single number throws
                        // ArgumentException.
                        controller.JoyAxes = this.ConvertToArray<float>(value);
                        break;
                    case "@JOYSTICKBUTTONS":
                        // Elements are rounded to int, so { 1.6, 2.0 } becomes { 2, 2 }.
                        controller.JoyButtons = this.ConvertToArray<int>(value);
                        break;
                    case "@ENABLEDLEFTIMAGE":
                        // Takes a bool or any value Convert.ToInt32 can handle; any nonzero result
                        // enables the image.
                        controller.EnabledLeftImage = this.ConvertToBoolean(value);
                        break;
                    case "@ENABLEDRIGHTIMAGE":
                        controller.EnabledRightImage = this.ConvertToBoolean(value);
                        break;
                    default:
                        notImplemented = true;
                        break;
                    }
                    break;
                case ParentObjectType.Extension:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.File:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.Robot:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.Task:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                default:
                    notImplemented = true;
                    break;
            }

            if (notImplemented)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Mirrors PutSystemVariableValue against userVariableMap; any parent type or name without
        /// a case throws NotImplementedException.
        /// </summary>
        private void PutUserVariableValue(object value)
        {
            UserVariableInfo info = this.GetUserVariableInfo();
            string name = info.Name.ToUpper();
            bool notImplemented = false;

            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.Extension:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.File:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.Robot:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                case ParentObjectType.Task:
                    switch (name)
                    {
                        default:
                            notImplemented = true;
                            break;
                    }
                    break;
                default:
                    notImplemented = true;
                    break;
            }

            if (notImplemented)
            {
                throw new NotImplementedException();
            }
        }
    }
}
