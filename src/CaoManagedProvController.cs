/*
 * Bridges a CAO controller to a ROS system over a rosbridge WebSocket through RosSharp. Connecting
 * advertises a joystick topic and publishes one message, then subscribes to joint states and the
 * joystick topic; camera topics are subscribed only while EnabledLeftImage or EnabledRightImage is
 * set. Each incoming message flows from StateInfo to StateInfoManager to a handler here, which
 * caches values and raises a CAO message with id 1, 2 or 3. Joystick input set through the
 * properties or the PublishJoystickStatus function is republished at once. The static variable
 * maps are shared by all instances and are also read by the extension and file classes.
 */
using CAOPROVLib;
using ORiN2.ManagedCaoProvBase;
using RosSharp.RosBridgeClient;
using RosSharp.RosBridgeClient.MessageTypes.Sensor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;

namespace CaoProv.LanroNor.NextageOpen
{
    [Serializable]
    [ComVisible(true)]
    [Guid("858c7718-1ffb-46db-99e0-85d1e22cba98")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("CaoProv.LanroNor.NextageOpen")]
    [ComSourceInterfaces(typeof(_ICaoProvControllerEvents))]
    public class CaoManagedProvController : CaoManagedProvControllerBase
    {
        public const int MSGID_STATE_UPDATED = 1;           // ManagedCaoProvMessage 受信通知 (State 変化)
        public const int MSGID_IMAGE_UPDATED = 2;           // ManagedCaoProvMessage 受信通知 (ImageData 更新)
        public const int MSGID_JOY_UPDATED = 3;             // ManagedCaoProvMessage 受信通知 (Joy 更新)

        /// <summary>
        /// Shared by every controller instance and filled by the constructor that first finds it
        /// null. Keys map to themselves and key equality ignores case, so a lookup by any spelling
        /// returns the registered instance; the extension and file classes read it filtered by
        /// parent type.
        /// </summary>
        public static Dictionary<SystemVariableInfo, SystemVariableInfo> systemVariableMap = null;
        /// <summary>
        /// Created empty by the first constructor, since InitializeUserVariableMap adds no entries.
        /// </summary>
        public static Dictionary<UserVariableInfo, UserVariableInfo> userVariableMap = null;

        /// <summary>
        /// Serves as the advertised publish topic, the subscribed joystick topic and the published
        /// frame_id alike.
        /// </summary>
        private const string JOYSTICK_NAME = "joy";
        private const string JOINT_STATE_TOPIC = "/joint_states";
        private const string LEFT_IMAGE_TOPIC = "left/image_raw/compressed";
        private const string RIGHT_IMAGE_TOPIC = "right/image_raw/compressed";
        /// <summary>
        /// Fixed lengths for the published joystick arrays; the setters and PublishJoystickStatus
        /// reject arrays of any other length, so the input arrays always keep 8 axes and 11
        /// buttons.
        /// </summary>
        private const int DEFAULT_AXIS_COUNT = 8;
        private const int DEFAULT_BUTTON_COUNT = 11;

        private const string LEFT_IMAGE_VAR_NAME = "@LeftImage";
        private const string RIGHT_IMAGE_VAR_NAME = "@RightImage";

        /// <summary>
        /// Simple assembly names that the AssemblyResolve handler loads from this provider's own
        /// directory; a request for any other name is left unresolved.
        /// </summary>
        static readonly string[] EXTENSION_DLLS = new string[]
        {
            "netstandard",
            "System.Buffers",
            "System.Memory",
            "System.Numerics.Vectors",
            "System.Runtime.CompilerServices.Unsafe",
            "System.Text.Encodings.Web",
            "System.Text.Json",
            "System.Threading.Channels",
            "System.Threading.Tasks.Extensions",
            "System.ValueTuple",
            "websocket-sharp",
        };

        /// <summary>
        /// Holds one subscription to one topic on a RosSocket, keeps the newest message in State
        /// and forwards each message through Subscribed. An instance is single-use: Subscribe
        /// throws InvalidOperationException while a socket is held, and Dispose releases it.
        /// </summary>
        private class StateInfo<T> : IDisposable where T : Message
        {
            public event SubscribedEventHandler<T> Subscribed;
            /// <summary>
            /// Stays null until the first message arrives, then holds only the latest one.
            /// </summary>
            public T State { get; private set; }
            public String SubscriberId { get; private set; }
            public String Topic { get; private set; }

            public void Subscribe(RosSocket socket, string topic)
            {
                if (this._socket != null)
                    throw new InvalidOperationException();

                try
                {
                    // The socket is stored first so the catch block's Unsubscribe clears it again,
                    // and Topic is set before subscribing so events from the very first messages
                    // already carry it.
                    this._socket = socket;
                    this.Topic = topic;

                    // The socket is the lock object the controller uses for publishing,
                    // advertising, subscribing and unsubscribing, so these calls do not overlap on
                    // it.
                    lock (this._socket)
                    {
                        this.SubscriberId = socket.Subscribe<T>(topic, this.SubscriptionHandler);
                    }
                }
                catch
                {
                    // A partly set up subscription is released and the failure is passed on, so
                    // the caller does not record the topic as subscribed.
                    this.Unsubscribe();
                    throw;
                }
            }

            /// <summary>
            /// State is replaced before listeners are notified, so GetState already returns this
            /// message while the handlers run.
            /// </summary>
            private void SubscriptionHandler(T state)
            {
                this.State = state;

                this.Subscribed?.Invoke(this, new SubscribedEventArgs<T>(this.Topic, state));
            }

            /// <summary>
            /// Socket errors are swallowed so disposal and failed-subscribe cleanup finish;
            /// clearing _socket makes a repeated call do nothing.
            /// </summary>
            private void Unsubscribe()
            {
                if (this._socket != null)
                {
                    try
                    {
                        lock (this._socket)
                        {
                            this._socket.Unsubscribe(this.SubscriberId);
                        }
                    }
                    catch { }

                    this._socket = null;
                }
            }

            public void Dispose()
            {
                this.Unsubscribe();
                GC.SuppressFinalize(this);
            }

            private RosSocket _socket = null;
        }

        /// <summary>
        /// Keeps at most one StateInfo per topic and re-raises each one's Subscribed event with the
        /// manager as sender, so one handler sees every topic of one message type. The topic map
        /// also serves as the lock for every access to it.
        /// </summary>
        private class StateInfoManager<T> : IDisposable where T : Message
        {
            public event SubscribedEventHandler<T> Subscribed;

            public void Dispose()
            {
                lock (this._topicMap)
                {
                    // Each subscription is released and the map then emptied, so IsSubscribed
                    // reports false for every topic afterwards.
                    foreach (StateInfo<T> si in this._topicMap.Values)
                    {
                        si.Dispose();
                    }

                    this._topicMap.Clear();
                }
                GC.SuppressFinalize(this);
            }

            public bool IsSubscribed(string topic)
            {
                lock (this._topicMap)
                {
                    return this._topicMap.ContainsKey(topic);
                }
            }

            /// <summary>
            /// A topic already in the map is ignored. The event is hooked before subscribing so the
            /// first message is not missed, and the entry is stored only after StateInfo.Subscribe
            /// returns, so a failed subscribe leaves no entry and its exception reaches the caller.
            /// </summary>
            public void Subscribe(RosSocket socket, string topic)
            {
                lock (this._topicMap)
                {
                    if (this._topicMap.ContainsKey(topic))
                        return;

                    var si = new StateInfo<T>();
                    si.Subscribed += this.State_Subscribed;
                    si.Subscribe(socket, topic);

                    this._topicMap[topic] = si;
                }
            }

            private void State_Subscribed(object sender, SubscribedEventArgs<T> e)
            {
                this.Subscribed?.Invoke(this, e);
            }

            /// <summary>
            /// An unknown topic is ignored; the subscription is released before removal, and
            /// si.Topic equals the key it was stored under.
            /// </summary>
            public void Unsubscribe(string topic)
            {
                lock (this._topicMap)
                {
                    if (this._topicMap.ContainsKey(topic))
                    {
                        var si = this._topicMap[topic];
                        si.Dispose();
                        this._topicMap.Remove(si.Topic);
                    }
                }
            }

            /// <summary>
            /// Returns null both for a topic that is not subscribed and for one whose first message
            /// has not yet arrived.
            /// </summary>
            public T GetState(string topic)
            {
                lock (this._topicMap)
                {
                    if (this._topicMap.ContainsKey(topic))
                        return this._topicMap[topic].State;
                    else
                        return default(T);
                }
            }

            private readonly Dictionary<string, StateInfo<T>> _topicMap = new Dictionary<string, StateInfo<T>>();
        }

        /// <summary>
        /// Null before FinalConnect and again after CloseSocket; publishing and image subscription
        /// need it set, since Publish locks on it and Subscribe passes it on.
        /// </summary>
        private RosSocket _socket = null;
        /// <summary>
        /// Created in FinalConnect and nulled by CloseSocket; the joint, image and joystick members
        /// that read them need a completed connect.
        /// </summary>
        private StateInfoManager<JointState> _jointStateManager = null;
        private StateInfoManager<CompressedImage> _imageStateManager = null;
        private StateInfoManager<Joy> _joyManager = null;
        /// <summary>
        /// Id returned by Advertise, passed to each Publish and to Unadvertise on close.
        /// </summary>
        private string _joyPublicationId = null;
        /// <summary>
        /// The input arrays are what this provider publishes and start as zeros, so the message
        /// sent at connect carries 8 zero axes and 11 zero buttons. The ros arrays hold the last
        /// joystick message received and are what the JoyAxes and JoyButtons getters return, so
        /// reading a property right after setting it can give a different array.
        /// </summary>
        private float[] _inputJoyAxes = new float[DEFAULT_AXIS_COUNT];
        private int[] _inputJoyButtons = new int[DEFAULT_BUTTON_COUNT];
        private float[] _rosJoyAxes = new float[DEFAULT_AXIS_COUNT];
        private int[] _rosJoyButtons = new int[DEFAULT_BUTTON_COUNT];

        /// <summary>
        /// Registers the resolver once per AppDomain before any instance exists, so the listed DLLs
        /// can be found beside this assembly when first needed.
        /// </summary>
        static CaoManagedProvController()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        /// <summary>
        /// Example: a request for "System.Memory, Version=…, PublicKeyToken=…" yields the simple
        /// name System.Memory, which is listed, so System.Memory.dll is loaded from this assembly's
        /// folder. Unlisted names return null so other resolvers or the default failure apply; load
        /// errors go to the debug output and also return null.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                var name = new AssemblyName(args.Name);
                if (EXTENSION_DLLS.Contains(name.Name))
                {
                    var filepath = Path.Combine(
                        Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                        name.Name + ".dll");
                    return Assembly.LoadFile(filepath);
                }

                return null;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                return null;
            }
        }

        /// <summary>
        /// Only an instance that finds a map null builds it, so later controllers reuse the shared
        /// entries; PublishJoystickStatus is registered per instance as an extended execute
        /// function bound to this instance's socket and arrays.
        /// </summary>
        public CaoManagedProvController()
        {
            if (systemVariableMap == null)
            {
                systemVariableMap = new Dictionary<SystemVariableInfo, SystemVariableInfo>();
                this.InitializeSystemVariableMap();
            }

            if (userVariableMap == null)
            {
                userVariableMap = new Dictionary<UserVariableInfo, UserVariableInfo>();
                this.InitializeUserVariableMap();
            }

            // 拡張一般関数
            this.RegistExecuteFunction("PublishJoystickStatus", this.ExecutePublishJoystickStatus);
        }

        /// <summary>
        /// Assigning through the indexer replaces an entry equal by parent and case-insensitive
        /// name instead of throwing on a duplicate.
        /// </summary>
        private void AddSystemVariable(ParentObjectType type, string name)
        {
            SystemVariableInfo svi = new SystemVariableInfo(type, name);
            systemVariableMap[svi] = svi;
        }

        /// <summary>
        /// Registers ten controller-level names, which get_VariableNames reports.
        /// </summary>
        private void InitializeSystemVariableMap()
        {
            this.AddSystemVariable(ParentObjectType.Controller, "@JoystickAxes");
            this.AddSystemVariable(ParentObjectType.Controller, "@JoystickButtons");

            this.AddSystemVariable(ParentObjectType.Controller, "@JointNames");
            this.AddSystemVariable(ParentObjectType.Controller, "@JointPosition");
            this.AddSystemVariable(ParentObjectType.Controller, "@JointVelocity");
            this.AddSystemVariable(ParentObjectType.Controller, "@JointEffort");

            this.AddSystemVariable(ParentObjectType.Controller, "@EnabledLeftImage");
            this.AddSystemVariable(ParentObjectType.Controller, LEFT_IMAGE_VAR_NAME);
            this.AddSystemVariable(ParentObjectType.Controller, "@EnabledRightImage");
            this.AddSystemVariable(ParentObjectType.Controller, RIGHT_IMAGE_VAR_NAME);
        }

        private void AddUserVariable(ParentObjectType type, string name)
        {
            UserVariableInfo uvi = new UserVariableInfo(type, name);
            userVariableMap[uvi] = uvi;
        }

        private void InitializeUserVariableMap()
        {
        }

        /// <summary>
        /// COM に登録されるときに呼ばれる関数．
        /// </summary>
        /// <param name="type">COM サーバの型</param>
        [ComRegisterFunction()]
        internal static void RegisterFunction(Type type)
        {
            // 前のバージョンと互換性の無い変更をした場合は ProgID が同じでも Prov のバージョン番号を上げる
            RegasmRegisterLocalServer( type , "CaoProv.LanroNor.NextageOpen" , "LanroNor NextageOpen CAO Provider" );
        }

        /// <summary>
        /// COM から抹消されるときに呼ばれる関数．
        /// </summary>
        /// <param name="type">COM サーバの型</param>
        [ComUnregisterFunction()]
        internal static void UnregisterFunction(Type type)
        {
            RegasmUnregisterLocalServer( type );
        }

        #region interface functions

        /// <summary>
        /// Expects an option string with a URI entry. The joystick topic is advertised and an
        /// initial message published before any subscription, and each manager's event is wired
        /// before it subscribes so first messages reach the handlers. Any failure closes the
        /// socket, which disposes whatever managers already exist, and then rethrows.
        /// </summary>
        protected override void FinalConnect(string bstrName, string bstrOption)
        {
            try
            {
                var opt = new ORiN2.CAO.Provider.Utility.OptionStringParser(bstrOption);

                // A missing URI fails before a socket exists, so the CloseSocket in the catch
                // block does nothing.
                if (!opt.ContainsKey("URI"))
                    throw new ArgumentException("URI not found");

                string url = opt["URI"];
                this._socket = new RosSharp.RosBridgeClient.RosSocket(new RosSharp.RosBridgeClient.Protocols.WebSocketNetProtocol(url));

                lock (this._socket)
                {
                    // for publisher
                    this._joyPublicationId = this._socket.Advertise<Joy>(JOYSTICK_NAME);
                    this.Publish();
                }

                this._jointStateManager = new StateInfoManager<JointState>();
                this._jointStateManager.Subscribed += JointStateManager_Subscribed;

                this._imageStateManager = new StateInfoManager<CompressedImage>();
                this._imageStateManager.Subscribed += ImageStateManager_Subscribed;

                this._joyManager = new StateInfoManager<Joy>();
                this._joyManager.Subscribed += JoyManager_Subscribed;

                this._jointStateManager.Subscribe(this._socket, JOINT_STATE_TOPIC);
                this._joyManager.Subscribe(this._socket, JOYSTICK_NAME);
            }
            catch
            {
                this.CloseSocket();
                throw;
            }
        }

        /// <summary>
        /// Keeps references to the received arrays for the JoyAxes and JoyButtons getters, then
        /// raises MSGID_JOY_UPDATED with an object array of axes and buttons and the topic as name.
        /// Errors from the event sink are logged with their HRESULT and not rethrown, so they do
        /// not propagate into the socket's subscription callback.
        /// </summary>
        private void JoyManager_Subscribed(object sender, SubscribedEventArgs<Joy> e)
        {
            this._rosJoyAxes = e.State.axes;
            this._rosJoyButtons = e.State.buttons;

            var message = new CaoManagedProvMessage(MSGID_JOY_UPDATED, new object[] { e.State.axes, e.State.buttons },
                                                    DateTime.Now, null, e.Topic);
            try
            {
                this.FireOnMessage(message);
            }
            catch (Exception exception)
            {
                Logger.GetLogger("CAO").LogEvent(LogLevel.ERROR, Marshal.GetHRForException(exception), "{0}", exception);
            }
        }

        /// <summary>
        /// Maps the topic to its image variable name and drops any other topic; the compressed
        /// bytes are the message value, and the image's format string is passed alongside the
        /// variable name.
        /// </summary>
        private void ImageStateManager_Subscribed(object sender, SubscribedEventArgs<CompressedImage> e)
        {
            string varName;
            switch (e.Topic)
            {
                case LEFT_IMAGE_TOPIC:
                    varName = LEFT_IMAGE_VAR_NAME;
                    break;
                case RIGHT_IMAGE_TOPIC:
                    varName = RIGHT_IMAGE_VAR_NAME;
                    break;
                default:
                    return;
            }

            var message = new CaoManagedProvMessage(MSGID_IMAGE_UPDATED, e.State.data, DateTime.Now,
                                                    e.State.format, varName);
            try
            {
                this.FireOnMessage(message);
            }
            catch (Exception exception)
            {
                Logger.GetLogger("CAO").LogEvent(LogLevel.ERROR, Marshal.GetHRForException(exception), "{0}", exception);
            }
        }

        /// <summary>
        /// Turns one JointState into a table with a row per joint holding name, position, velocity
        /// and effort; the row count is the longest of the four arrays and shorter ones pad with
        /// null. Example: names {a, b}, positions {0.1, 0.2} and empty velocity and effort give
        /// rows {a, 0.1, null, null} and {b, 0.2, null, null}.
        /// </summary>
        private void JointStateManager_Subscribed(object sender, SubscribedEventArgs<JointState> e)
        {
            var rowCount = new int[] {
                    e.State.name.Length,
                    e.State.position.Length,
                    e.State.velocity.Length,
                    e.State.effort.Length }.Max();

            var rows = new List<object>();
            for (int i = 0; i < rowCount; i++)
            {
                // The (object) casts let a double and null share one conditional expression, which
                // would not compile without them.
                var row = new List<object>
                {
                    (i < e.State.name.Length) ? e.State.name[i] : null,
                    (i < e.State.position.Length) ? e.State.position[i] : (object)null,
                    (i < e.State.velocity.Length) ? e.State.velocity[i] : (object)null,
                    (i < e.State.effort.Length) ? e.State.effort[i] : (object)null,
                };
                rows.Add(row.ToArray());
            }

            var message = new CaoManagedProvMessage(MSGID_STATE_UPDATED, rows.ToArray(), DateTime.Now, null, e.Topic);
            try
            {
                this.FireOnMessage(message);
            }
            catch (Exception exception)
            {
                Logger.GetLogger("CAO").LogEvent(LogLevel.ERROR, Marshal.GetHRForException(exception), "{0}", exception);
            }
        }

        /// <summary>
        /// Sends the current input arrays as a Joy message under the advertised id; it needs a
        /// connected socket and runs at connect and after each joystick change.
        /// </summary>
        private void Publish()
        {
            var joy = new Joy();
            joy.header.frame_id = JOYSTICK_NAME;
            joy.buttons = this._inputJoyButtons;
            joy.axes = this._inputJoyAxes;

            lock (this._socket)
            {
                _socket.Publish(this._joyPublicationId, joy);
            }
        }

        /// <summary>
        /// The getter returns the last received axes, zeros until a message arrives. The setter
        /// needs exactly 8 values, keeps the caller's array itself rather than a copy, and
        /// publishes immediately, so it needs a connection.
        /// </summary>
        public float[] JoyAxes
        {
            get { return this._rosJoyAxes; }
            set
            {
                if (value.Length != this._inputJoyAxes.Length)
                    throw new ArgumentException("Axis count mismatch.");

                this._inputJoyAxes = value;
                this.Publish();
            }
        }

        /// <summary>
        /// Same contract as JoyAxes, with 11 buttons.
        /// </summary>
        public int[] JoyButtons
        {
            get { return this._rosJoyButtons; }
            set
            {
                if (value.Length != this._inputJoyButtons.Length)
                    throw new ArgumentException("Buttons count mismatch.");

                this._inputJoyButtons = value;
                this.Publish();
            }
        }

        /// <summary>
        /// Tears down in order: unadvertise, dispose the three managers to release their
        /// subscriptions, then close the socket. Socket errors are swallowed so each step runs, and
        /// nulling _socket makes a second call do nothing; failed connects, disconnects and
        /// disposal all come through here.
        /// </summary>
        private void CloseSocket()
        {
            if (this._socket != null)
            {
                if (this._joyPublicationId != null)
                {
                    try
                    {
                        this._socket.Unadvertise(this._joyPublicationId);
                    }
                    catch { }
                }
                this._jointStateManager?.Dispose();
                this._jointStateManager = null;
                this._imageStateManager?.Dispose();
                this._imageStateManager = null;
                this._joyManager?.Dispose();
                this._joyManager = null;

                try
                {
                    this._socket.Close();
                }
                catch { }
                this._socket = null;
            }
        }

        /// <summary>
        /// Null until the first joint state arrives, and the four joint properties then return null
        /// as well.
        /// </summary>
        private JointState GetJointState()
        {
            return this._jointStateManager.GetState(JOINT_STATE_TOPIC);
        }

        public string[] JointNames
        {
            get
            {
                return this.GetJointState()?.name;
            }     
        }

        public double[] JointPosition
        {
            get
            {
                return this.GetJointState()?.position;
            }
            
        }

        public double[] JointVelocity
        {
            get
            {
                return this.GetJointState()?.velocity;
            }
        }

        public double[] JointEffort
        {
            get
            {
                return this.GetJointState()?.effort;
            }
            
        }

        /// <summary>
        /// Null unless the left image is enabled and a message has arrived; disabling drops the
        /// cached image along with its StateInfo.
        /// </summary>
        public CompressedImage GetLeftImage()
        {
            return this._imageStateManager.GetState(LEFT_IMAGE_TOPIC);
        }

        public CompressedImage GetRightImage()
        {
            return this._imageStateManager.GetState(RIGHT_IMAGE_TOPIC);
        }

        /// <summary>
        /// True only while the left topic has an entry; enabling twice or disabling when already
        /// off changes nothing.
        /// </summary>
        public bool EnabledLeftImage
        {
            get
            {
                return this._imageStateManager.IsSubscribed(LEFT_IMAGE_TOPIC);
            }
            set
            {
                if (value)
                    this._imageStateManager.Subscribe(this._socket, LEFT_IMAGE_TOPIC);
                else
                    this._imageStateManager.Unsubscribe(LEFT_IMAGE_TOPIC);
            }
        }

        /// <summary>
        /// Mirrors EnabledLeftImage for the right camera topic.
        /// </summary>
        public bool EnabledRightImage
        {
            get
            {
                return this._imageStateManager.IsSubscribed(RIGHT_IMAGE_TOPIC);
            }
            set
            {
                if (value)
                    this._imageStateManager.Subscribe(this._socket, RIGHT_IMAGE_TOPIC);
                else
                    this._imageStateManager.Unsubscribe(RIGHT_IMAGE_TOPIC);
            }
        }

        /// <summary>
        /// Disconnect and managed disposal share CloseSocket, which does nothing if the socket is
        /// already closed.
        /// </summary>
        protected override void FinalDisconnect()
        {
            this.CloseSocket();
        }

        protected override void DisposeManagedObjects()
        {
            this.CloseSocket();
        }

        protected override void DisposeUnmanagedObjects()
        { }

        public override int Attribute
        { get { return 0; } }

        protected override object FinalExecute(string command, object data)
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        public override string Help
        { get { return ""; } }

        public override object get_CommandNames(string bstrOption)
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        public override object get_ExtensionNames(string bstrOption)
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        public override object get_FileNames(string bstrOption)
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        public override object get_RobotNames(string bstrOption)
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        public override object get_TaskNames(string bstrOption)
        { throw new System.NotImplementedException("The method or operation is not implemented."); }

        /// <summary>
        /// Lists controller-level names from the shared map in its enumeration order; bstrOption
        /// plays no part.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> variableNames = new List<string>();

            foreach (SystemVariableInfo svi in systemVariableMap.Keys)
            {
                if (svi.ParentObject == ParentObjectType.Controller)
                    variableNames.Add(svi.Name);
            }

            return variableNames.ToArray();
        }

        /// <summary>
        /// Each factory here ignores name and option and returns a new object per call.
        /// </summary>
        protected override CaoManagedProvCommandBase CreateCommand( string name, string option )
        {
            return new CaoManagedProvCommand();
        }

        protected override CaoManagedProvExtensionBase CreateExtension( string name, string option )
        {
            return new CaoManagedProvExtension();
        }

        protected override CaoManagedProvFileBase CreateFile( string name, string option )
        {
            return new CaoManagedProvFile();
        }

        protected override CaoManagedProvRobotBase CreateRobot( string name, string option )
        {
            return new CaoManagedProvRobot();
        }

        protected override CaoManagedProvTaskBase CreateTask( string name, string option )
        {
            return new CaoManagedProvTask();
        }

        protected override CaoManagedProvVariableBase CreateVariable( string name, string option )
        {
            return new CaoManagedProvVariable();
        }

        #endregion

        /// <summary>
        /// Accepts an array of exactly two arrays, axes then buttons, converting each element with
        /// Convert so numeric or boolean values work; for example a button value of 2.5 becomes 2
        /// and true becomes 1. A wrong shape or lengths other than 8 and 11 throw ArgumentException
        /// before anything is stored; on success the arrays replace the inputs, are published, and
        /// null is returned.
        /// </summary>
        private object ExecutePublishJoystickStatus(string command, object args)
        {
            if (args is Array argsArray &&
                argsArray.Length == 2 &&
                argsArray.GetValue(0) is Array axesValues &&
                argsArray.GetValue(1) is Array buttonValues)
            {
                var axes = axesValues.Cast<object>().Select(x => Convert.ToSingle(x)).ToArray();
                var buttons = buttonValues.Cast<object>().Select(x => Convert.ToInt32(x)).ToArray();

                if (axes.Length != DEFAULT_AXIS_COUNT || buttons.Length != DEFAULT_BUTTON_COUNT)
                    throw new ArgumentException();

                _inputJoyAxes = axes;
                _inputJoyButtons = buttons;
                this.Publish();

                return null;
            }
            else
            {
                throw new ArgumentException();
            }
        }
    }

    /// <summary>
    /// システム変数を登録する情報を保持
    /// </summary>
    [ComVisible(false)]
    public class SystemVariableInfo : IComparable<SystemVariableInfo>
    {
        private readonly string _name;
        private readonly ParentObjectType _parentObject;

        public SystemVariableInfo(ParentObjectType parent, string name)
        {
            this._parentObject = parent;
            this._name = name;
        }

        public ParentObjectType ParentObject
        {
            get { return this._parentObject; }
        }

        public string Name
        {
            get { return this._name; }
        }

        public override bool Equals(object obj)
        {
            SystemVariableInfo svi = obj as SystemVariableInfo;
            if (svi == null)
            {
                return false;
            }
            else
            {
                return (this.ParentObject == svi.ParentObject && this.Name.ToUpper() == svi.Name.ToUpper());
            }
        }

        /// <summary>
        /// Hashes the parent and uppercased name joined by a tab, e.g. "Controller\t@JOINTNAMES",
        /// so entries equal under Equals get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return String.Format("{0}\t{1}",
                            ParentObject,
                            Name.ToUpper()
            ).GetHashCode();
        }

        /// <summary>
        /// Orders first by the parent enum's value, then by uppercased name, matching the
        /// case-insensitive identity.
        /// </summary>
        public int CompareTo(SystemVariableInfo other)
        {
            int compare;
            compare = this.ParentObject.CompareTo(other.ParentObject);
            if (compare == 0)
                compare = this.Name.ToUpper().CompareTo(other.Name.ToUpper());
            return compare;
        }
    }

    /// <summary>
    /// ユーザー変数を登録する情報を保持
    /// </summary>
    [ComVisible(false)]
    public class UserVariableInfo : IComparable<UserVariableInfo>
    {
        private readonly string _name;
        private readonly ParentObjectType _parentObject;

        public UserVariableInfo(ParentObjectType parent, string name)
        {
            this._parentObject = parent;
            this._name = name;
        }

        public ParentObjectType ParentObject
        {
            get { return this._parentObject; }
        }

        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Same case-insensitive identity on parent and name as SystemVariableInfo.
        /// </summary>
        public override bool Equals(object obj)
        {
            UserVariableInfo uvi = obj as UserVariableInfo;
            if (uvi == null)
            {
                return false;
            }
            else
            {
                return (this.ParentObject == uvi.ParentObject && this.Name.ToUpper() == uvi.Name.ToUpper());
            }
        }

        /// <summary>
        /// Built the same way as SystemVariableInfo's hash so it stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return String.Format("{0}\t{1}",
                            ParentObject,
                            Name.ToUpper()
            ).GetHashCode();
        }

        public int CompareTo(UserVariableInfo other)
        {
            int compare;
            compare = this.ParentObject.CompareTo(other.ParentObject);
            if (compare == 0)
                compare = this.Name.ToUpper().CompareTo(other.Name.ToUpper());
            return compare;
        }
    }

    /// <summary>
    /// Carries the topic a message came from together with the message, from StateInfo through the
    /// manager to the controller's handlers.
    /// </summary>
    [Serializable]
    public class SubscribedEventArgs<T> : EventArgs where T : Message
    {
        public string Topic { get; private set; }
        public T State { get; private set; }

        public SubscribedEventArgs(string topic, T state)
        {
            Topic = topic;
            State = state;
        }
    }
}
