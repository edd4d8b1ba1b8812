/*
 * Stands in for a failed RTU reply: PDU always empty, HasError always true; the request
 * constructor copies session and unit ids.
 */
namespace Modbus
{
    public class EmptyAduRtu : AduRtu
    {
        public EmptyAduRtu() { }

        public EmptyAduRtu(ApplicationDataUnit request)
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
