/*
 * Exposes a native document comment as IDocumentComment. Most properties read straight through X,
 * the CfgDocumentComment resolved from the stored pointer. ChangeIds returns a copy of the id
 * list. AddDocumentChangeIds is the one mutator: it appends ids, refreshes the modified stamp and
 * flags the owning manager as changed.
 */
using System;

using MiveTra.RenneTo.Config.Library;


namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    internal class DocumentComment : IDocumentComment, IDisposable
    {
        #region member

        // handle to unmanaged ptr
        unsafe Library.IDocumentComment* _commentRef;

        #endregion

        #region construction

        unsafe public DocumentComment(Library.IDocumentComment* commentRef)
        {
            _commentRef = commentRef;
        }


        #endregion

        #region destruction

        // deconstruction
        private unsafe void ReallyDelete()
        {

        }
        #endregion

        private CfgDocumentComment X
        {
            get { unsafe { return Native.Target<CfgDocumentComment>(_commentRef); } }
        }

        public uint Id
        {
            get { return X.Id; }
        }

        public System.Collections.Generic.IEnumerable<uint> ChangeIds
        {
            // Copying into a new List means callers that change the returned collection do not
            // change the comment's own id list.
            get { return new System.Collections.Generic.List<uint>(X.ChangeIds); }
        }

        public string User
        {
            get { return X.User; }
        }

        public string Text
        {
            get { return X.Text; }
        }

        public string CreatedDateTime
        {
            get { return X.Created; }
        }

        public string ModifiedDateTime
        {
            get { return X.Modified; }
        }

        /// <summary>
        /// Writes go straight to the resolved CfgDocumentComment. Nothing is buffered in this
        /// wrapper.
        /// </summary>
        public void AddDocumentChangeIds(System.Collections.Generic.IEnumerable<uint> changeIds)
        {
            // Ids are appended after the existing ones. Nothing here filters duplicates, so adding
            // 5 to [3, 5] gives [3, 5, 5].
            X.ChangeIds.AddRange(changeIds);
            // The stamp is set only after the append. If AddRange throws, Modified and the Changed
            // flag keep their old values.
            X.Modified = CfgNs.Now();
            // Changed is set on X.Mgr, the comment's manager, rather than on the comment itself.
            X.Mgr.Changed = true;
        }

        #region IDispose

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // get rid of managed resources (call Dispose on member variables here)
                ReallyDelete();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
