/*
 * Keeps one IUnivScriptManager per eScriptSource in a static dictionary. Each manager is created
 * through MyActivator on first request and tagged with its source, and VolatileTexts is likewise
 * created on first read.
 */
using Zalledor.Core.AZ;
using System.Collections.Generic;

namespace Zalledor.Data.Scripts
{
   public static class UnivScriptManagerClassFactory
   {
      public static IUnivScriptManager classFactory( eScriptSource source = eScriptSource.BigSimulation )
      {
         IUnivScriptManager scriptManager;
         if ( _magMap.TryGetValue( source, out scriptManager ) )
            return scriptManager;

         scriptManager = MyActivator.CreateObject<IUnivScriptManager>();

         // A failed creation is not cached, so the next call tries again.
         if ( scriptManager == null )
            return null;

         scriptManager.Source = source;
         _magMap.Add( source, scriptManager );
         return scriptManager;
      }

      private static Dictionary<eScriptSource, IUnivScriptManager> _magMap = new Dictionary<eScriptSource, IUnivScriptManager>();

      private static IVolatileTexts _VolatileTexts;
      public static IVolatileTexts VolatileTexts
      {
         get
         {
            // The if governs the assignment below despite the blank line; while creation keeps
            // returning null, each read retries.
            if (_VolatileTexts == null)

            _VolatileTexts = MyActivator.CreateObject<IVolatileTexts>();

            return _VolatileTexts;
         }
      }

   }
}
