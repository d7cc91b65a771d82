namespace Zenvofen.SelvaTec
{
    class GprsDumpController
    {
        #region params
        protected int loadedLength;
        protected int tpDev;
        #endregion

        #region connection params
        internal int LoadedLength
        {
            get
            {
                return loadedLength;
            }
        }
        internal int TpDev
        {
            get
            {
                return tpDev;
            }
        }

        #endregion

        public GprsDumpController()
        {
        }

        /// <summary>
        /// load from nvram of device by using its opened figt-port
        /// </summary>
        /// <returns>sucsess</returns>
        public bool LoadFromGprs(TemplateController templateController)
        {            
            Dumps.BufferDump = null;
            Dumps.Reset();
            DevManager.Read(templateController);
            return true;
        }
        /// <summary>
        /// convert eiditng values in fields throug template to GPRS dump, 
        /// check conflicts and save it to nvram of device by using its opened ddt-port
        /// </summary>
        /// <param name="templateController"></param>
        /// <returns></returns>
        public bool SaveFromTemplateToGprs(TemplateController templateController)
        {
            Dumps.BufferDump = new byte[templateController.GetDumpUpperSegmentBorder()];
            if (templateController.buildDumpFromFields(Dumps.BufferDump))
            {
                if (!templateController.CheckConflictInDump(Dumps.BufferDump))
                    return false;                
                return SaveToGprs(templateController);
            }
            return false;
        }
        /// <summary>
        /// save loaded GPRS dump to nvram of device by using its opened ddt-port
        /// </summary>
        public bool SaveToGprs( TemplateController templateController)
        {
            bool sucsess = false;
            DevManager.Write(Dumps.BufferDump, templateController);
            sucsess = true;
            return sucsess;
        }
    }
}
