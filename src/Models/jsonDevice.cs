/*
 * Plain public fields for a device response; data stays untyped as an object array.
 */
namespace PelsaVo.Models
{
    public class jsonDevice
    {
        public string message;
        public object[] data;
    }
    public class jsonDeviceItem
    {
        public string device_uuid;
        public string updated_at;
        public string created_at;
        public string id;
    }
}
