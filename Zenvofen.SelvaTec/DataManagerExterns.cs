/*
 * Rescans templates at a path, then returns DataManager's full template list.
 */
using System.Collections.Generic;
namespace Zenvofen.SelvaTec
{
    public static class DataManagerExterns
    {
        public static List<TemplateFileInfo> GetUpdatedTemplatesList(string path)
        {
            // The update runs first, so the returned list reflects that path.
            DataManager.UpdateTemplatesList(path, false);            return DataManager.FullTemplatesList;
        }
    }
}
