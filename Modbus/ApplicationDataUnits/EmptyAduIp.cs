/*
 * Stands in for a failed TCP reply: PDU always empty, HasError always true; the request
 * constructor copies session and unit ids.
 */
namespace Modbus
{
    public class EmptyAduIp : AduIp
    {
        public EmptyAduIp() { }

        public EmptyAduIp(ApplicationDataUnit request)
        {
            SessionId = request.SessionId;
            UnitId = request.UnitId;
        }

        public override byte[] Pdu
        {
            get { return new byte[0]; }
        }

        public override bool HasError
        {
            get { return true; }
        }
    }
}
