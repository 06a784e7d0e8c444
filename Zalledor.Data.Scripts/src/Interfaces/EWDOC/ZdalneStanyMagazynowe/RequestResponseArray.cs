/*
 * Merges several IRequestResponse results into one indexed list that grows as the parts become
 * ready. Add queues a part as pending. Reading ReadyCount moves parts that have ready items into
 * the ready list and maps each newly ready item to its part and position. The four getters then
 * resolve a global item number through that map. The class implements IRequestResponse itself, so
 * one instance can be added to another, and all access goes through the single _sync lock.
 */
using Zalledor.Data.DB.Tables;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Zalledor.Internal.Enums;

namespace Zalledor.Data.Scripts.Interfaces.EWDOC.ZdalneStanyMagazynowe
{
   public class RequestResponseArray: IRequestResponse
   {
      public void Add( IRequestResponse resp)
      {
         lock( _sync )
            _responses.Add(resp);
      }

      /// <summary>
      /// Called only from ReadyCount with _sync held; the lock is re-entrant, so taking it again
      /// here does not block.
      /// </summary>
      private void CheckForReadyResponses()
      {
         lock( _sync )
         {
            // The query is evaluated once, so Except and AddRange see the same set of responses.
            var readyRresponses = _responses.Where(x => x.ReadyCount > 0).ToList();
            _responses = _responses.Except(readyRresponses).ToList();
            _readyResponses.AddRange(readyRresponses);

            for ( int i = 0; i < _readyResponses.Count; ++ i )
            {
               var rec = _readyResponses[i];
               var cnt = rec.ReadyCount;

               int reccnt;
               if ( !_elemsCount.TryGetValue( i, out reccnt ) )
                  reccnt = 0;

               // Only items beyond those already mapped are added, so item numbers handed out
               // earlier keep pointing at the same part. Example: part 0 ready with 3 gives items
               // 0 to 2, and part 1 ready with 2 gives items 3 and 4; if part 0 later reports 5,
               // its new offsets 3 and 4 become items 5 and 6.
               if ( cnt > reccnt )
               {
                  for ( int j = reccnt; j < cnt; ++ j )
                  {
                     var newEntry = new Info();
                     newEntry.Segment = i;
                     newEntry.Offset = j;
                     _map.Add(newEntry);
                  }

                  // Remove followed by Add overwrites the count recorded for part i.
                  _elemsCount.Remove(i);
                  _elemsCount.Add(i, cnt);
                  _totalElemsCount += cnt - reccnt;
               }
            }
         }
      }

      public int ReadyCount
      {
         get
         {
            lock( _sync )
            {
               CheckForReadyResponses();
               return _totalElemsCount;
            }
         }
      }


      public decimal? GetStanNumeric( int itemNo )
      {
         lock( _sync )
         {
            // itemNo must be below the last ReadyCount read, because these getters do not refresh
            // the map; a larger number fails in the list indexer.
            var entry = _map[itemNo];
            var rec = _readyResponses[entry.Segment];
            return rec.GetStanNumeric(entry.Offset);
         }
      }

      public decimal? GetCenaNetto( int itemNo )
      {
         lock( _sync )
         {
            var entry = _map[itemNo];
            var rec = _readyResponses[entry.Segment];
            return rec.GetCenaNetto(entry.Offset);
         }
      }

      public string GetStanTxt( int itemNo )
      {
         lock( _sync )
         {
            var entry = _map[itemNo];
            var rec = _readyResponses[entry.Segment];
            return rec.GetStanTxt(entry.Offset);
         }
      }

      public string GetDescription( int itemNo )
      {
         lock( _sync )
         {
            var entry = _map[itemNo];
            var rec = _readyResponses[entry.Segment];
            return rec.GetDescription(entry.Offset);
         }
      }

      private object _sync = new object();

      List<IRequestResponse> _responses = new List<IRequestResponse>();
      List<IRequestResponse> _readyResponses = new List<IRequestResponse>();

      class Info
      {
         public int Segment;
         public int Offset { get; set; }
      }
      private int _totalElemsCount;
      List<Info> _map = new List<Info>();
      Dictionary<int, int> _elemsCount = new Dictionary<int, int>();
   }
}
