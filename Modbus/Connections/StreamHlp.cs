/*
 * Extension helpers that keep reading an IStream until the requested number of bytes has arrived,
 * and give up with a TimeoutException once a deadline passes.
 */
using System;

namespace Modbus
{
    public static class StreamHlp
    {
        public static int ReadFully(this IStream stream, byte[] buffer, int offset = 0, int count = -1)
        {
            // One deadline covers the whole call. It is ReadTimeOut milliseconds, or 1000 when
            // that is zero or negative, and it is not extended when data arrives.
            var end = DateTime.Now.Add(TimeSpan.FromMilliseconds(stream.ReadTimeOut>0?stream.ReadTimeOut:1000));
            int totalRead = 0;
            if (count == -1) count = buffer.Length - offset;
            while (count > 0)
            {
                var readCount = stream.Read(buffer, totalRead + offset, count);
                count -= readCount;
                totalRead += readCount;
                if (readCount == 0)
                {
                    System.Threading.Thread.Sleep(1);
                    if (DateTime.Now > end)
                        throw new TimeoutException("Ошибка чтения");
                }

            }


            return totalRead;
        }

        public static byte[] Read(this IStream stream, int count)
        {
            var buffer = new byte[count];
            stream.ReadFully(buffer);
            return buffer;
        }

    }


}
