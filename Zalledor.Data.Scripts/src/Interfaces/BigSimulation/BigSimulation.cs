/*
 * Provides the shared base for simulation calculators. One SimulationContext is created per
 * instance and passed to the OutputOrders built in the constructor. The interface properties read
 * and write the warehouse view, the place-state provider and the number generator through that
 * same context. InputOrders is created on its own and gets no context here. Derived classes supply
 * ExecuteCalculation and may override OnPreCalculation, which does nothing by default.
 */
using System;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.NumerObcy;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.StanMiejsca;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Priv;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.WToku;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Input;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Output;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation
{
   /// <summary>
   /// Base class for a simulation run. The in-progress operations are never assigned here and
   /// stay null.
   /// </summary>
   public abstract class BigSimulation : IBigSimulationCalculator
   {
      /// <summary>
      /// Field initializers run before the constructor body, so _simctx already exists when it is
      /// handed to OutputOrders.
      /// </summary>
      SimulationContext _simctx = new SimulationContext();
      public BigSimulation()
      {
         _outputOrders = new OutputOrders( _simctx );
      }

      private readonly InputOrders _inputOrders = new InputOrders();
      public InputOrders InputOrders { get { return _inputOrders; } }
      private readonly OutputOrders _outputOrders;
      public OutputOrders OutputOrders { get { return _outputOrders; } }

      #region IBigSimulationCalculator implementation
      /// <summary>
      /// The setter stores the value as MagazynViewWithCtx, so a view of any other type is stored
      /// as null.
      /// </summary>
      public IMagazynView MagazynView { get { return _simctx.MagazynView; } private set { _simctx.MagazynView = value as MagazynViewWithCtx; } }
      /// <summary>
      /// Unlike MagazynView, a provider that is not a StanMiejscaProvider is ignored and the
      /// previous one is kept.
      /// </summary>
      public IStanMiejscaProvider StanMiejsca { get { return _simctx.StanMiejsca; } private set { if ( value is StanMiejscaProvider ) _simctx.StanMiejsca = value as StanMiejscaProvider; } }
      /// <summary>
      /// Write-only: the generator goes straight into the shared context and cannot be read back
      /// through this class.
      /// </summary>
      public INumerObcyGenerator GeneratorNumerowObcych { set { _simctx.NumerObcyGenerator = value; } }
      private readonly IOperacjeWToku _operacjeWToku;
      public IOperacjeWToku OperacjeWToku { get { return _operacjeWToku; } }
      public PartiaObjectID? OgraniczeniePartiiID { get; private set; }
      public AllarenObjectID? OgraniczenieMiejscaMagazynowego { get; private set; }
      public virtual void OnPreCalculation() { }
      public abstract void ExecuteCalculation();
      #endregion IBigSimulationCalculator implementation
   }
   public class BigSimulationException : Exception
   {
      public BigSimulationException( string message )
          : base( message )
      {
      }
      public override string Message
      {
         get
         {
            return base.Message;
         }
      }
   }
}
