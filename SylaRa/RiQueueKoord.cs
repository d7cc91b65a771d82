/*
 * A first-in first-out queue of network requests, each carrying command, RI address, network
 * number, litera and send period. GetMesFromQueue removes the head as it returns it. DelQueue
 * renumbers Ind to match list positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SylaRa
{
	internal class Qkoord
	{
		public Int32 Ind;
		public Int32 Cmd, Ri;
		public int NumNet;
		public int Litera;
		public int Period;

        //== Индекс в очереди, Команда, РИ, адресс сети, литера сети, период отправки
        public Qkoord(Int32 ind, Int32 cmd, Int32 ri, int numNet, int litera, int period)
        {
            Ind = ind;
            Cmd = cmd;
            Ri = ri;
            NumNet = numNet;
            Litera = litera;
            Period = period;
        }
    }

	internal class RiQueueKoord
	{
		static List<Qkoord> lqa = new List<Qkoord>();
		static List<Qkoord> lqa_temp = new List<Qkoord>();

		public static void Clear()
		{
			lqa.Clear();
			lqa_temp.Clear();
		}
        //== Индекс в очереди, Команда, РИ, адресс сети, литера сети, период отправки
        public static void AddQueue(Int32 cmd, Int32 ri, int numNet, int litera, int period)
		{
			Qkoord q = new Qkoord(
				lqa.Count,
				cmd,
				ri,
                numNet,
                litera,
                period
			);
			lqa.Add(q);
			lqa_temp.Add(q);
		}

		public static void DelQueue(int ind)
		{
			if (lqa.Count == 1)
			{
				RiQueueKoord.Clear();
				return;
			}
			lqa_temp.Clear();
			// The whole list is copied first, then rebuilt without the entry whose Ind matches,
			// with the rest renumbered from 0.
			for (int i = 0; i < lqa.Count; i++)
			{
				lqa_temp.Add(lqa[i]);
			}
			lqa.Clear();
			int px2 = 0;
			for (int i = 0; i < lqa_temp.Count; i++)
			{
				Qkoord q = lqa_temp[i];
				if (q.Ind != ind)
				{
					q.Ind = px2++;
					lqa.Add(q);
				}
			}
		}

		public static Qkoord GetMesFromQueue()
		{
			Qkoord q;
			if (lqa.Count == 0)
			{
				return null;
			}
			q = lqa[0];
			// Deleting Ind 0 removes the head, since the head has Ind 0 after every renumbering.
			DelQueue(0);
			return q;
		}

		public static Boolean IsQueue()
		{
			if (lqa.Count > 0)
				return true;
			else
				return false;
		}
	}
}
