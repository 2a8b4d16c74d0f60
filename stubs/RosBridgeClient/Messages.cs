// Working replacement for the ROS# client's message types (not served by any registry): each
// message goes to rosbridge as its public fields; arrays start empty.
using RosSharp.RosBridgeClient.MessageTypes.Std;

namespace RosSharp.RosBridgeClient
{
    public abstract class Message
    {
    }
}

namespace RosSharp.RosBridgeClient.MessageTypes.Std
{
    public class Header : Message
    {
        public const string RosMessageName = "std_msgs/Header";
        public string frame_id = "";
    }
}

namespace RosSharp.RosBridgeClient.MessageTypes.Sensor
{
    public class JointState : Message
    {
        public const string RosMessageName = "sensor_msgs/JointState";
        public Header header = new Header();
        public string[] name = new string[0];
        public double[] position = new double[0];
        public double[] velocity = new double[0];
        public double[] effort = new double[0];
    }

    public class CompressedImage : Message
    {
        public const string RosMessageName = "sensor_msgs/CompressedImage";
        public Header header = new Header();
        public string format = "";
        public byte[] data = new byte[0];
    }

    public class Joy : Message
    {
        public const string RosMessageName = "sensor_msgs/Joy";
        public Header header = new Header();
        public float[] axes = new float[0];
        public int[] buttons = new int[0];
    }
}
