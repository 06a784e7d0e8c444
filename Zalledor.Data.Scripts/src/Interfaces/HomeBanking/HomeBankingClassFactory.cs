/*
 * Finds IHomeBanking implementations through the application's component exports and drives them.
 * The ClassFactory overloads create instances and record each one's FormatName as a volatile text
 * under its location URI, which GetSavedFormatName later reads back. The extension methods
 * classify an instance by calling its helper factories or import methods and treating particular
 * exceptions as lack of support. PerformExportToStream checks stream support, configures the
 * export helper, queues one transfer per payment ID, runs the export against the stream and
 * reports per-payment failures.
 */
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Ret;
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles;
using Zalledor.Data.Scripts.ResourcesClasses;
using Zalledor.Internal.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using FenraNix.ComponentModel.Composition;

namespace Zalledor.Data.Scripts.Interfaces.HomeBanking
{
   public static class HomeBankingClassFactory
   {
      public class ExportOptions
      {
         public ExportOptions()
         {
            MarkPaymentsAsExported = true;
         }
         public bool MarkPaymentsAsExported { get; set; }
         public bool AllowLaczenie { get; set; }
      }
      public static void PerformExportToStream(IHomeBanking hb, Stream stream, params int[] paymentIds)
      {
         // Same as the default options: MarkPaymentsAsExported is already true in the
         // ExportOptions constructor, and AllowLaczenie stays false.
         ExportOptions options = new ExportOptions() { MarkPaymentsAsExported = true };
         PerformExportToStream(hb, stream, options, paymentIds);
      }

      public static void PerformExportToStream(IHomeBanking hb, Stream stream, ExportOptions options, params int[] paymentIds)
      {

         // Passes only when the helper is an IHBExportHelperViaStream; the cast below relies on
         // GetExportHelper returning a helper of the same kind again.
         if (!hb.SuportsExportTransfersViaStream())
            throw new Exception("Type " + hb.GetType().Name + " does not supports export to stream!");

         if (options == null)
            options = new ExportOptions();

         var helper = hb.GetExportHelper();
         helper.AllowMarkingPayments = options.MarkPaymentsAsExported;
         helper.AllowLaczenie = options.AllowLaczenie;

         var hbHelper = helper as Helpers.IHBExportHelperViaStream;

         // All transfers are queued before the stream is attached and the export starts.
         foreach (int id in paymentIds)
         {

            var transfer = helper.CreateOutTransfer(id);
            helper.AddToOutput(transfer);
         }

         // The stream is attached only for the duration of PerformExport and is detached in
         // finally even if the export throws.
         try
         {
            hbHelper.OutputStream = stream;
            hb.PerformExport(helper);
         }
         finally
         {
            hbHelper.OutputStream = null;
         }

         // Failures are read per payment after the export; IDs without an exception are dropped,
         // and the rest are thrown together as one AggregateException.
         var helperExceptions = paymentIds.Select(x => helper.GetExceptionByIDPlatnosci(x)).Where(x => x != null).ToArray();

         if (helperExceptions.AnyNullSafe())
            throw new AggregateException(helperExceptions);
            
      }
      /// <summary>
      /// Only one format value maps to a contract name; any other format yields a null export and
      /// so a null result.
      /// </summary>
      public static IHomeBanking ClassFactory(eHBFormatImportuEksportuWS format)
      {
         var export = ExportClassFactory(format);
         return RegisterVolatile(export?.CreateInstance(), export?.Location);
      }

      public static IHomeBanking ClassFactory(Uri uri)
      {
         // Takes the first export whose Location equals uri; the null-conditional covers a null
         // first entry when the format-mapped contract has no export.
         var export = ExportsClassFactory().FirstOrDefault(x => x?.Location == uri);
         return RegisterVolatile(export?.CreateInstance(), uri);
      }

      /// <summary>
      /// Lazy: instances are created, and their names registered, only as the sequence is
      /// enumerated; the first entry may be null.
      /// </summary>
      public static IEnumerable<IHomeBanking> ClassFactory()
      {
         // pierwszy ruch to Ing WebService
         yield return ClassFactory(eHBFormatImportuEksportuWS.ING_Webservice);


         var exports = ExportsClassFactory();
         foreach (var item in exports)
         {
            yield return RegisterVolatile(item?.CreateInstance(), item?.Location);
         }

      }
      public static ExportComponent<IHomeBanking> ExportClassFactory(eHBFormatImportuEksportuWS format)
      {
         switch (format)
         {
            case eHBFormatImportuEksportuWS.ING_Webservice:
               return ExportClassFactory("HBIE_ING_WEBSERVICE");
            default:
               return null;
         }
      }

      public static ExportComponent<IHomeBanking> ExportClassFactory(string contractName)
      {
         return ApplicationComponentManager.GetAllarenExport<IHomeBanking>(contractName);
      }

      public static IEnumerable<ExportComponent<IHomeBanking>> ExportsClassFactory()
      {
         // pierwszy ruch to Ing WebService
         yield return ExportClassFactory(eHBFormatImportuEksportuWS.ING_Webservice);


         var exports = ApplicationComponentManager.GetExports<IHomeBanking>();
         foreach (var item in exports)
         {

            yield return item;

         }

      }

      public static bool IsExport(this IHomeBanking h)
      {
         if (h == null)
            return false;
         return h.SupportsExportTransfers();
      }

      public static bool IsImport(this IHomeBanking h)
      {
         if (h == null)
            return false;
         // An instance counts as import-capable when any one of history, balance or status
         // checking is supported.
         return h.SupportsAccountHistory() || h.SupportsAccountBalance() || h.SupportsCheckStatus();
      }

      /// <summary>
      /// Online export means export is supported but the helper is not file-based, so a
      /// stream-based helper also counts as online.
      /// </summary>
      public static bool SuportsExportTransfersOnLine(this IHomeBanking hb)
      {
         if (!hb.SupportsExportTransfers())
            return false;

         return !hb.SuportsExportTransfersViaFile();
      }

      public static bool SuportsExportTransfersViaFile(this IHomeBanking hb)
      {
         if (!hb.SupportsExportTransfers())
            return false;

         try
         {
            var helper = hb.GetExportHelper();
            return helper is Helpers.IHBExportHelperViaFile;
         }
         catch (Exception)
         {
            return false;
         }
      }

      public static bool SuportsExportTransfersViaStream(this IHomeBanking hb)
      {
         if (!hb.SupportsExportTransfers())
            return false;

         try
         {
            var helper = hb.GetExportHelper();
            return helper is Helpers.IHBExportHelperViaStream;
         }
         catch (Exception)
         {
            return false;
         }
      }

      public static bool SupportsAccountBalance(this IHomeBanking hb)
      {
         if (hb == null)
            return false;

         // Probes by calling the import with null. NotSupportedException or
         // NotImplementedException means no support, while any other exception, such as one caused
         // by the null argument, or a normal return counts as supported.
         try
         {
            hb.ImportAccountBalance(null);
         }
         catch (NotSupportedException)
         {
            return false;
         }
         catch (NotImplementedException)
         {
            return false;
         }
         catch (Exception)
         {
            return true;
         }
         return true;
      }

      public static bool SupportsAccountHistory(this IHomeBanking hb)
      {
         if (hb == null)
            return false;

         try
         {
            hb.ImportAccountHistory(null, null);
         }
         catch (NotSupportedException)
         {
            return false;
         }
         catch (NotImplementedException)
         {
            return false;
         }
         catch (Exception)
         {
            return true;
         }
         return true;
      }

      public static bool SupportsCheckStatus(this IHomeBanking hb)
      {
         if (hb == null)
            return false;
         try
         {
            // Supported only when a non-null helper is returned; a null helper or any exception
            // means unsupported.
            var helper = hb.GetStatusHelper();
            if (helper != null)
               return true;

         }
         catch (Exception)
         {
            return false;
         }
         return false;
      }

      public static bool SupportsClientCertificate(this IHomeBanking hb)
      {
         // A null instance gives null and so false; otherwise any non-null certificate collection
         // counts, even an empty one.
         return hb?.GetAvailableClientCertificates() != null;
      }

      public static bool SupportsExportTransfers(this IHomeBanking hb)
      {
         if (hb == null)
            return false;
         try
         {
            var h = hb.GetExportHelper();
            if (h != null)
               return true;
         }
         catch (Exception)
         {
            return false;
         }
         return false;
      }

      public static bool SupportsServerCertificate(this IHomeBanking hb)
      {
         return hb?.GetAvailableServerCertificates() != null;
      }
      public static string GetSavedFormatName(Uri uri)
      {
         // Only URIs registered by RegisterVolatile have a text; the result wraps the remembered
         // FormatName between dashes with a label from the Names resources.
         var text = UnivScriptManagerClassFactory.VolatileTexts?.FindVText(typeof(HomeBankingClassFactory).FullName, uri.ToString());
         if (text != null)
            return "--" + Names.HomeBankingClassFactory_GetSavedFormatName_Niedostepny + "-- (" + text + ")";
         return null;
      }
      private static IHomeBanking RegisterVolatile(IHomeBanking h, Uri uri)
      {
         // A missing instance is not registered; registration is also skipped when VolatileTexts
         // is null.
         if (h == null)
            return null;

         UnivScriptManagerClassFactory.VolatileTexts?.RegisterVText(typeof(HomeBankingClassFactory).FullName, uri.ToString(), h.FormatName);
         return h;
      }
   }
}
