/*
 * One recorded failure; worker exceptions store their message in device.
 */
namespace S7_1500_Redundancy_Wizard
{
    public class Error
    {
        public bool error;
        public ErrorType TypeofError;
        public int status;
        public string device;
    }
}
