using System;

namespace Modbus
{
    public static class StreamHlp
    {
        public static int ReadS(this IStream stream, byte[] buffer, int offset = 0, int count = -1)
        {
            var end = DateTime.Now.Add(TimeSpan.FromMilliseconds(stream.ReadTimeOut>0?stream.ReadTimeOut:1000));
            int totalReaded = 0;
            if (count == -1) count = buffer.Length - offset;
            while (count > 0)
            {
                var dc = stream.Read(buffer, totalReaded + offset, count);
                count -= dc;
                totalReaded += dc;
                if (dc == 0)
                {
                    System.Threading.Thread.Sleep(1);
                    if (DateTime.Now > end)
                        throw new TimeoutException("Ошибка чтения");
                }

            }


            return totalReaded;
        }

        public static byte[] Read(this IStream stream, int count)
        {
            var buffer = new byte[count];
            stream.ReadS(buffer);
            return buffer;
        }

    }


}
