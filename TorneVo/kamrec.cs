/*
 * Extracts JPEG images from received serial chunks. getImage looks for the FF D8 start marker,
 * copies bytes into bufImage until the FF D9 end marker, and passes each chunk's part to
 * RecDataLog.ImageToFile. Scan state stays in static fields between calls, so a marker split
 * across two chunks is still found. The two delegates report a new image and a finished file.
 */
namespace TorneVo
{
    static class KamRec
    {
        /// <summary>
        /// Holds only the current call's image bytes, because lenImage restarts at 0 on each call;
        /// one chunk plus two marker bytes must fit in 16384.
        /// </summary>
        static byte[] bufImage = new  byte[16384];
        static int lenImage;
        /// <summary>
        /// 1 when the previous byte, possibly from the previous chunk, was 0xFF.
        /// </summary>
        public static byte prevWasFF;
        public static int jpgStart;
        public static int jpgEnd;
        public static int sizeFile;
        //----
        public delegate void EvImage(string data);
        public static EvImage EvHImage;

        public delegate void EvStart(int start);
        public static EvStart EvHStart;

         public static void Init()
         {
             jpgStart = 0;
             jpgEnd = 0;
         }
        
         public static void getImage(byte[] rbuf2, int rcnt2)
         {
             int i;
             byte b;
             int new_start = 0;

             lenImage = 0;
             
             for(i=0; i < rcnt2; i++)
             {
                b = rbuf2[i];
                if (jpgStart == 0)
                {
                    if (prevWasFF == 0)
                    {
                        if (b == 0xFF) prevWasFF = 1;
                    }
                    else
                    {
                        if (b == 0xD8)
                        {
                            // The FF D8 already consumed is stored first, so the data begins with
                            // the full marker, and sizeFile counts those 2 bytes.
                            jpgStart = 1;
                            lenImage = 0;
                            sizeFile = 2;
                            bufImage[lenImage++] = 0xff;
                            bufImage[lenImage++] = 0xd8;
                            new_start = 1;
                        }
                        prevWasFF = 0;
                    }
                }
                //---
                else
                {
                    bufImage[lenImage++] = b;
                    
                    if (prevWasFF == 0)
                    {
                        if (b == 0xFF) prevWasFF = 1;
                    }
                    else //-- if there is FF before.
                    {
                        if (b == 0xD9)
                        {
                            jpgEnd = 1;
                            jpgStart = 0;
                            // At the end marker, mode 2 is passed; the rest of the chunk is then
                            // searched again for a new start.
                            RecDataLog.ImageToFile(bufImage, lenImage, 2);
                        }
                        prevWasFF = 0;
                    }

                    // Past 150000 bytes the image is abandoned: collection stops and no end event
                    // is raised.
                    if (++sizeFile > 150000)
                    {
                        jpgStart = 0;
                    }
                }
            }

             if (jpgStart > 0)
             {
                 // The partial image is passed with new_start: 1 if it began in this chunk, 0 if
                 // it continues.
                 RecDataLog.ImageToFile(bufImage, lenImage, new_start);
             }

             // Invoking an unassigned delegate throws NullReferenceException, so both handlers
             // must be set before the first call.
             if (new_start > 0) EvHStart.Invoke(1);

             if (jpgEnd > 0)
             {
                EvHImage.Invoke(RecDataLog.ImageFileName);
                jpgEnd = 0;
             }
        }
    }
}
