/*
 * Per-list auto-save record: the list, whether it is registered, and changes counted since the
 * last save.
 */
using System.Collections.Generic;

namespace MiveTra.Base.ListBase.Server
{
    class AutoSavingData
    {    
        public AutoSavingData(IListServer list)
        {
            List = list;
        }

        public IListServer List { get; set; }

        public bool Registered { get; set; }

        public long ChangeCountSinceLastSave;
    }
}
