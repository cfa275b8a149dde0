namespace MiveTra.Base.ListBase.Server
{
   using System;
   using System.Collections.Generic;
   using System.Linq;

   using MiveTra.Base.ListBase.Client;
   using MiveTra.Base.ListBase.Contracts;

   /// <summary>
   /// ListServerManager, der mit den Clients direkt kommuniziert.
   /// </summary>
   public sealed class ListServerManagerLocalProcess : ListServerManagerBase
   {
      public void Start()
      {
         // Set before raising Started so handlers already see IsStarted as true.
         this.IsStarted = true;
         this.OnStarted();
      }

      internal bool IsStarted { get; private set; }

      internal void AddClient(ListClientManagerLocalProcess clientManager)
      {
         lock (this._Clients)
         {
            this._Clients.Add(clientManager);
         }

         // The config is sent outside the lock, after registration, so the lock is not held during
         // the send.
         this.SendConfigToClient(clientManager);
         ClientChanged(clientManager, true);
      }

      internal void RemoveClient(ListClientManagerLocalProcess clientManager)
      {
         lock (this._Clients)
         {
            this._Clients.Remove(clientManager);
         }

         // Passing false reports the client as removed; this also happens outside the lock.
         ClientChanged(clientManager, false);
      }

      /// <summary>
      /// Notifys the client.
      /// </summary>
      /// <param name="listName">Name of the list.</param>
      /// <param name="data">The data.</param>
      /// <param name="clients">The clients.</param>
      protected override void NotifyClient(string listName, ActionData data, IClientInfo[] clients)
      {
         ListClientManagerLocalProcess[] snapshot;
         lock (this._Clients)
         {
            snapshot = this._Clients.ToArray();
         }

         foreach (var client in snapshot)
         {
            // A null array means every registered client receives the change; an empty array
            // matches no client, so nobody is notified.
            if (clients != null)
            {
               // soll nur bestimmte Empfänger nehmen
               if (!clients.Any(p => p.ClientId == client.ClientId))
               {
                  continue;
               }
            }

            // Byte-Array verwenden, um Deep-Copy der Daten des Consumers zu erhalten
            var dataBuffer = Serializer.Serialize(data);
            // Serializing and deserializing once per recipient gives each client its own
            // independent copy, so changes one client makes cannot reach the sender's data or
            // another client's copy.
            var dataCopy = (ActionData)Serializer.Deserialize(dataBuffer);

            client.NotifyClient(listName, dataCopy);
         }
      }

      /// <summary>
      /// from this._Clients nehmen, weil können ja beim Notify-Aufruf rein und raus gehen.
      /// </summary>
      private readonly List<ListClientManagerLocalProcess> _Clients = new List<ListClientManagerLocalProcess>();


      internal ActionData ExecuteFuncInternal(string listName, ActionData data)
      {
         return this.ExecuteFunc(listName, data);
      }

      internal event EventHandler Started;

      private void OnStarted()
      {
         // Copying to a local means a handler removed after the null check cannot make the call
         // fail.
         var tmp = this.Started;

         if (tmp != null)
         {
            tmp(this, EventArgs.Empty);
         }
      }
   }
}
