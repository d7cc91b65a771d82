namespace Zenvofen.SelvaTec
{
    class DumpParse
    {
        int blockCnt;
        int sizeblock;
        int sizeReadOne;
        int maxblock;
        int preamb;
        int numBlockShort;
        int OffsetUserInDump;
        int NumberUsers;
        public DumpParse()
        {
            sizeblock = GprsManager.sizeblock;
            maxblock = GprsManager.maxblock;
            sizeReadOne = GprsManager.sizeReadOne;
            preamb = 6 + GprsManager.lenNobj;
            numBlockShort = GprsManager.numBlockShort;
            OffsetUserInDump = DevManager.UserOffset;
            NumberUsers = DevManager.MaxUser;
        }
        /// <summary>
        /// разбирает данные дампа и выкладывает в требуемую последовательность 
        /// блоки.если какого-то блока при выкладке нехватает - заносит его номер 
        /// в массив blockAbs, а размер этого массива будет =len_absent
        /// </summary>
        /// <param name="len_absent">длина массива blockAbs</param>
        public bool FormDumpBytes(byte[] src, int len_src, ref byte[] dst,ref int[] blockAbs, ref int len_absent)
        {
            bool ret=true;
            int[] blockExist = new int[maxblock];
            int i = 0, off_src =0;
            ushort blk;
            ushort crc_src;
            int off_dst;
            for (i = 0; i < maxblock; i++)
                blockExist[i] = -1;
            for (blockCnt = 0; off_src < len_src; blockCnt++)
            {
                //Не хватает на полный блок - выходим
                if (len_src - off_src < this.sizeReadOne)
                    break;

                int d = 1;
                //отдает в d отрицательное число
                //если до конца src не наткнулся на лидер 
                //и готов посчитать сколько не хватает до конца блока
                while (len_src - off_src > this.sizeReadOne)
                {
                    d = -1;
                    if (!GprsManager.CmpObj(src,off_src+this.sizeReadOne,8)) {
                        for (i = 1; i < this.sizeReadOne; i++)
                        {
                            if (GprsManager.CmpObj(src,off_src+i,8))
                            {
                                d = i;
                                break;
                            }
                        }
                        if(d==-1)
                            break;//за полный блок приемника не хватает - выходим
                        off_src += d;//пропускаем неполный блок
                    }
                    else
                    {
                        if (!GprsManager.CmpObj(src,off_src,8))
                        {//за пределами блока не лидер
                            break; //за полный блок приемника не хватает - выходим
                        }
                        d = 1;
                        break;
                    }
                }

                if (d == -1) 
                {
                    break;
                }
                off_src += this.preamb;
                blk = (ushort)((src[off_src] << 8) + (src[off_src + 1]));
                if (blk < this.maxblock)
                {
                    off_src += 2;
                    ushort crc_dst = str.GetCrc16(src,off_src,this.sizeblock);
                    crc_src = (ushort)((src[off_src + 256] << 8) + (src[off_src + 257]));
                    if (crc_dst == crc_src)
                    {
                        if(blockExist[blk]!=blk)
                        {
                            Tracex.x("ok block={0}", blk);
                            blockExist[blk] = blk;
                            off_dst = blk * this.sizeblock;
                            for (i = 0; i < this.sizeblock; i++)
                            {
                                dst[off_dst + i] = src[off_src + i];
                            }
                            off_src += 258;
                            if (off_src >= len_src)
                                break;
                            Tracex.x("off_src={0}", off_src);
                        }
                    }
                }
            }
            len_absent = 0;
            for (i = 0; i < maxblock; i++)
            {
                if (blockExist[i] != i)
                {
                    blockAbs[len_absent++] = i;
                }
            }
            return ret;
        }

        /// <summary>
        /// разбирает данные дампа и выкладывает в требуемую последовательность 
        /// блоки короткого дампа
        /// если какого-то блока при выкладке нехватает - заносит его номер 
        /// в массив blockAbs, а размер этого массива будет =len_absent
        /// </summary>
        /// <param name="len_absent">длина массива blockAbs</param>
        public bool FormDumpBytesShort(byte[] src, int len_src, ref byte[] dst, ref int[] blockAbs, ref int len_absent)
        {
            bool ret=true;
            int[] blockExist = new int[numBlockShort];
            int i = 0, off_src =0;
            ushort blk;
            ushort crc_src;
            int off_dst;
            for (i = 0; i < numBlockShort; i++)
                blockExist[i] = -1;
            for (blockCnt = 0; off_src < len_src; blockCnt++)
            {
                //Не хватает на полный блок - выходим
                if (len_src - off_src < this.sizeReadOne)
                    break;

                int d = 1;
                //отдает в d отрицательное число
                //если до конца src не наткнулся на лидер 
                //и готов посчитать сколько не хватает до конца блока
                while (len_src - off_src > this.sizeReadOne)
                {
                    d = -1;
                    if (!GprsManager.CmpObj(src,off_src+this.sizeReadOne,8)) {
                        for (i = 1; i < this.sizeReadOne; i++)
                        {
                            if (GprsManager.CmpObj(src,off_src+i,8))
                            {
                                d = i;
                                break;
                            }
                        }
                        if(d==-1)
                            break;//за полный блок приемника не хватает - выходим
                        off_src += d;//пропускаем неполный блок
                    }
                    else
                    {
                        if (!GprsManager.CmpObj(src,off_src,8))
                        {//за пределами блока не лидер
                            break; //за полный блок приемника не хватает - выходим
                        }
                        d = 1;
                        break;
                    }
                }

                if (d == -1) 
                {
                    break;
                }
                off_src += this.preamb;
                blk = (ushort)((src[off_src] << 8) + (src[off_src + 1]));
                if (blk < this.numBlockShort)
                {
                    off_src += 2;
                    ushort crc_dst = str.GetCrc16(src,off_src,this.sizeblock);
                    crc_src = (ushort)((src[off_src + 256] << 8) + (src[off_src + 257]));
                    if (crc_dst == crc_src)
                    {
                        if(blockExist[blk]!=blk)
                        {
                            Tracex.x("ok block={0}", blk);
                            blockExist[blk] = blk;
                            off_dst = blk * this.sizeblock;
                            for (i = 0; i < this.sizeblock; i++)
                            {
                                dst[off_dst + i] = src[off_src + i];
                            }
                            off_src += 258;
                            if (off_src >= len_src)
                                break;
                            Tracex.x("off_src={0}", off_src);
                        }
                    }
                }
            }
            len_absent = 0;
            for (i = 0; i < numBlockShort; i++)
            {
                if (blockExist[i] != i)
                {
                    blockAbs[len_absent++] = i;
                }
            }
            return ret;
        }
    }
}
