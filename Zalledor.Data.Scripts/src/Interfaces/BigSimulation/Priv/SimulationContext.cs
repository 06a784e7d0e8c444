/*
 * Holds the shared services of one simulation run and gives each assigned component a
 * back-reference to this context.
 */
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.NumerObcy;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.StanMiejsca;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Priv
{
    internal class SimulationContext
    {
        private MagazynViewWithCtx _magazynView;
        private StanMiejscaProvider _stanMiejscaProvider;

        public MagazynViewWithCtx MagazynView
        {
            get => _magazynView;
            // The setter writes SimCTX on the new value, so assigning null throws
            // NullReferenceException. The StanMiejsca setter behaves the same way, while
            // NumerObcyGenerator is stored without a back-reference.
            set
            {
                _magazynView = value;
                _magazynView.SimCTX = this;
            }
        }
        public StanMiejscaProvider StanMiejsca
        {
            get => _stanMiejscaProvider;
            set
            {
                _stanMiejscaProvider = value;
                _stanMiejscaProvider.SimCTX = this;
            }
        }
        public INumerObcyGenerator NumerObcyGenerator { get; set; }
    }
}
