// Stand-in for the ORiN2 provider SDK (not served by any registry): the base classes that the
// provider overrides, with the part of the CAO engine's dispatch that drives them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace CAOPROVLib
{
    public interface _ICaoProvControllerEvents
    {
        void OnMessage(object message);
    }
}

namespace ORiN2.CAO.Provider.Utility
{
    /// <summary>Reads "Key=Value" pairs separated by commas; keys are matched without regard to case.</summary>
    public class OptionStringParser : Dictionary<string, string>
    {
        public OptionStringParser(string option)
            : base(StringComparer.OrdinalIgnoreCase)
        {
            foreach (string pair in (option ?? "").Split(','))
            {
                int i = pair.IndexOf('=');
                if (i > 0)
                    this[pair.Substring(0, i).Trim()] = pair.Substring(i + 1).Trim();
            }
        }
    }
}

namespace ORiN2.ManagedCaoProvBase
{
    public enum LogLevel { ERROR }

    public class Logger
    {
        private readonly string _name;

        private Logger(string name) { _name = name; }

        public static Logger GetLogger(string name) { return new Logger(name); }

        public void LogEvent(LogLevel level, int hresult, string format, params object[] args)
        {
            Console.Error.WriteLine("{0} {1} 0x{2:X8}: {3}", _name, level, hresult, string.Format(format, args));
        }
    }

    public static class ManagedCaoProvUtility
    {
        public static object ConvertDecimalToCy(object value)
        {
            return value is decimal ? new CurrencyWrapper((decimal)value) : value;
        }
    }

    public delegate object ExecuteFunction(string command, object param);

    public abstract class CaoManagedProvBase : IDisposable
    {
        private readonly Dictionary<string, ExecuteFunction> _functions = new Dictionary<string, ExecuteFunction>();

        public string Name { get; private set; }
        public CaoManagedProvBase Parent { get; private set; }
        public virtual int Attribute { get { return 0; } }
        public virtual string Help { get { return ""; } }
        public virtual object ID { get; set; }

        protected virtual void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent) { }
        protected abstract void DisposeManagedObjects();
        protected abstract void DisposeUnmanagedObjects();

        public void Dispose()
        {
            this.DisposeManagedObjects();
            this.DisposeUnmanagedObjects();
        }

        protected void RegistExecuteFunction(string command, ExecuteFunction function)
        {
            _functions[command] = function;
        }

        public object Execute(string command, object param)
        {
            ExecuteFunction function;
            return _functions.TryGetValue(command, out function) ? function(command, param) : this.FinalExecute(command, param);
        }

        protected virtual object FinalExecute(string command, object param)
        {
            throw new NotImplementedException();
        }

        public virtual object get_VariableNames(string bstrOption)
        {
            return new string[0];
        }

        protected virtual CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            throw new NotImplementedException();
        }

        public CaoManagedProvVariableBase AddVariable(string name, string option)
        {
            var variable = this.CreateVariable(name, option);
            ((CaoManagedProvBase)variable).Initialize(name, option, this);
            return variable;
        }

        private void Initialize(string name, string option, CaoManagedProvBase parent)
        {
            this.Name = name;
            this.Parent = parent;
            this.FinalInitialize(name, option, parent);
        }
    }

    public abstract class CaoManagedProvControllerBase : CaoManagedProvBase
    {
        /// <summary>Raised for each message that the provider fires; the host hooks it.</summary>
        public event Action<CaoManagedProvMessageBase> OnMessage;

        public void Connect(string name, string option) { this.FinalConnect(name, option); }
        public void Disconnect() { this.FinalDisconnect(); }
        protected abstract void FinalConnect(string bstrName, string bstrOption);
        protected abstract void FinalDisconnect();

        protected void FireOnMessage(CaoManagedProvMessageBase message)
        {
            this.OnMessage?.Invoke(message);
        }

        public abstract object get_CommandNames(string bstrOption);
        public abstract object get_ExtensionNames(string bstrOption);
        public abstract object get_FileNames(string bstrOption);
        public abstract object get_RobotNames(string bstrOption);
        public abstract object get_TaskNames(string bstrOption);
        protected abstract CaoManagedProvCommandBase CreateCommand(string name, string option);
        protected abstract CaoManagedProvExtensionBase CreateExtension(string name, string option);
        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);
        protected abstract CaoManagedProvRobotBase CreateRobot(string name, string option);
        protected abstract CaoManagedProvTaskBase CreateTask(string name, string option);

        private const string CLASSES = @"Software\Classes\";

        /// <summary>Records the class under the current user's Software\Classes: the ProgId with
        /// its CLSID, and the CLSID with its ProgId, description and assembly path.</summary>
        protected static void RegasmRegisterLocalServer(Type type, string progId, string description)
        {
            string clsid = type.GUID.ToString("B").ToUpper();
            using (var key = Registry.CurrentUser.CreateSubKey(CLASSES + progId + @"\CLSID"))
                key.SetValue("", clsid);
            using (var key = Registry.CurrentUser.CreateSubKey(CLASSES + @"CLSID\" + clsid))
            {
                key.SetValue("", description);
                using (var sub = key.CreateSubKey("ProgID"))
                    sub.SetValue("", progId);
                using (var sub = key.CreateSubKey("LocalServer32"))
                    sub.SetValue("", type.Assembly.Location);
            }
        }

        protected static void RegasmUnregisterLocalServer(Type type)
        {
            string clsidKey = CLASSES + @"CLSID\" + type.GUID.ToString("B").ToUpper();
            using (var key = Registry.CurrentUser.OpenSubKey(clsidKey + @"\ProgID"))
            {
                var progId = key?.GetValue("") as string;
                if (progId != null)
                    Registry.CurrentUser.DeleteSubKeyTree(CLASSES + progId, false);
            }
            Registry.CurrentUser.DeleteSubKeyTree(clsidKey, false);
        }
    }

    public abstract class CaoManagedProvVariableBase : CaoManagedProvBase
    {
        public abstract int Microsecond { get; }
        public abstract object Value { get; set; }
    }

    public abstract class CaoManagedProvMessageBase : CaoManagedProvBase
    {
        public abstract void Clear();
        public abstract void Reply(object vntData);
        public abstract object DateTime { get; }
        public abstract string Description { get; }
        public abstract string Destination { get; }
        public abstract int Number { get; }
        public abstract string Source { get; }
        public abstract object Value { get; }
    }

    public abstract class CaoManagedProvCommandBase : CaoManagedProvBase
    {
        public abstract void Cancel();
        public abstract object Execute(int lOption);
        public abstract object Parameters { get; set; }
        public abstract int State { get; }
        public abstract int Timeout { get; set; }
    }

    public abstract class CaoManagedProvExtensionBase : CaoManagedProvBase
    {
    }

    public abstract class CaoManagedProvFileBase : CaoManagedProvBase
    {
        public abstract void Copy(string bstrName, string bstrOption);
        public abstract object DateCreated { get; }
        public abstract object DateLastAccessed { get; }
        public abstract object DateLastModified { get; }
        public abstract void Delete(string bstrOption);
        public abstract void Move(string bstrName, string bstrOption);
        public abstract string Path { get; }
        public abstract string Run(string bstrOption);
        public abstract int Size { get; }
        public abstract string Type { get; }
        public abstract object Value { get; set; }
        public abstract object get_FileNames(string bstrOption);
        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);
    }

    public abstract class CaoManagedProvRobotBase : CaoManagedProvBase
    {
        public abstract void Accelerate(int lAxis, float fAccel, float fDecel);
        public abstract void Change(string bstrName);
        public abstract void Chuck(string bstrOption);
        public abstract void Drive(int lNo, float fMov, string bstrOpt);
        public abstract void GoHome();
        public abstract void Halt(string bstrOption);
        public abstract void Hold(string bstrOption);
        public abstract void Move(int lComp, object vntPose, string bstrOpt);
        public abstract void Rotate(object vntRotSuf, float fDeg, object vntPivot, string bstrOpt);
        public abstract void Speed(int lAxis, float fSpeed);
        public abstract void Unchuck(string bstrOption);
        public abstract void Unhold(string bstrOption);
    }

    public abstract class CaoManagedProvTaskBase : CaoManagedProvBase
    {
        public abstract void Delete(string bstrOption);
        public abstract string FileName { get; }
        public abstract void Start(int lMode, string bstrOption);
        public abstract void Stop(int lMode, string bstrOption);
    }
}
