namespace SylaRa
{
    /// <summary>
    /// Назначение извещателя зоне, выходу, пользователю или сенсору панели (команда NV 0x14).
    /// </summary>
    class MesNvDest
    {
        public int zone;
        public int ri_addr;
        public int cla;
        public int chan;
        public int ncla;
        public int type;
        public int chan_in_ou;
        public int oug;
    }
}
