/*
 * Collects incoming serial bytes into frames that start with a carriage return and checks them
 * against fixed patterns chosen by the current stage. WaitAns arms a stage and clears the
 * counters. ReceiveBytes, fed with each chunk, then sets Answer to 1 on a match or 2 on an error
 * answer, and RadioProgramWorker polls that value.
 */
namespace TorneVo
{
	static class RfRec
	{
		static public byte[] bufRf = new byte[2048];

		static public byte[] buf_r = new byte[32];
		static public byte[] buf_r2 = new byte[32];
		static public byte[] buf_wa = new byte[32];
		static public byte[] buf_ok = new byte[32];
		static public byte[] buf_er = new byte[32];
		
		static int rec_stage;
		static public int ByteCount;
		static public int Answer;
		static public int ReceiveActive;
		static public int lenAns;

		/// <summary>
		/// Builds the five match patterns and sets lenAns to its minimum of 510.
		/// </summary>
		static public void Init()
		{
			string s1 = "\rRF Astra";
			string s2 = "\rRF Astr2";
			string s3 = "\rRF Astra wa";
			string s4 = "\rRF Astra ok";
			string s5 = "\rRF Astra er";
			ReceiveActive = 0;
			ByteCount = 0;
            lenAns = 510;

			TextConverter.StrToByte(ref buf_r, s1);
			TextConverter.StrToByte(ref buf_r2, s2);
			TextConverter.StrToByte(ref buf_wa, s3);
			TextConverter.StrToByte(ref buf_ok, s4);
			TextConverter.StrToByte(ref buf_er, s5);

		}

		/// <summary>
		/// A CR before a frame is active resets the count. A CR inside an active frame stops
		/// reading the rest of the chunk.
		/// </summary>
		static public void ReceiveBytes(byte[] rbuf2, int rcnt2)
		{
			for (int i = 0; i < rcnt2; i++)
			{
				byte b = rbuf2[i];
				if (b == 13)
				{
					if (ReceiveActive == 0) ByteCount = 0; else
					{
						break;
					}
				}
				bufRf[ByteCount++] = b;
				if (ByteCount >= bufRf.Length) ByteCount = 0;
                // At 9 bytes the header is checked. An exact match with buf_r starts the frame
                // with lenAns unchanged. A 5-byte match with buf_r2 reads a length from the next 4
                // characters, raises it to 510 if smaller and otherwise sets asVers 2. No match
                // restarts the count.
                if (ByteCount == 9 && ReceiveActive == 0)
                {
                    if (TextConverter.BytesEqual(bufRf, buf_r, 9)) ReceiveActive = 1;
                    else if (TextConverter.BytesEqual(bufRf, buf_r2, 5))
                    {
                        lenAns = TextConverter.Str2Int(bufRf, 5, 4);
                        if (lenAns < 510)
                            lenAns = 510;
                        else RadioDeviceState.asVers = 2;
                        ReceiveActive = 1;
                    }
                    else ByteCount = 0;
                }
					
			}
			// Stage 1 waits for lenAns bytes and copies them to bufcopy. Stage 2 compares against
			// the acknowledgement, and stages 3 and 4 copy and then compare against ok or error.
			if (ReceiveActive != 0)
			{
				if (rec_stage == 1)
				{
                    if (ByteCount >= lenAns)
					{
						LoggerView.logger(bufRf, ByteCount);
                        TextConverter.strncpy3(ref RadioDeviceState.bufcopy, bufRf, lenAns);
						Answer = 1;
					}
				}
				else if (rec_stage == 2)
				{
					if (ByteCount >= 12)
					{
						LoggerView.logger(bufRf, ByteCount);
                        if (TextConverter.BytesEqual(bufRf, buf_wa, 12)) Answer = 1;
						else ByteCount = 0;
                    }
				}
				else if (rec_stage == 3)
				{
					if (ByteCount >= 12)
					{
						LoggerView.logger(bufRf, ByteCount);
                        TextConverter.strncpy3(ref RadioDeviceState.bufcopy, bufRf, ByteCount);
                        if (TextConverter.BytesEqual(bufRf, buf_ok, 12)) Answer = 1;
						else if (TextConverter.BytesEqual(bufRf, buf_er, 12)) Answer = 2;
                    }
				}
				else if (rec_stage == 4) {
					if (ByteCount >= 12)
					{
						LoggerView.logger(bufRf, ByteCount);
                        TextConverter.strncpy3(ref RadioDeviceState.bufcopy, bufRf, ByteCount);
                        if (TextConverter.BytesEqual(bufRf, buf_ok, 12)) Answer = 1;
						else if (TextConverter.BytesEqual(bufRf, buf_er, 12)) Answer = 2;
                    }
				}
			}
		}

		/// <summary>
		/// Must be called before each send, so a stale Answer or partial frame is not taken for the
		/// new reply.
		/// </summary>
		static public void WaitAns(int stage)
		{
			rec_stage = stage;
			ByteCount = 0;
			Answer = 0;
			ReceiveActive = 0;
		}

	}
}
