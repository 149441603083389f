/*
 * Quality manager that hands its logger, quality stage list and starting stage index, which
 * defaults to -1, unchanged to the QualityManager base.
 */
using System.Collections.Generic;

namespace ProjectFluid
{
    class AutoQualityManager : QualityManager
    {

        public AutoQualityManager(ProjFluidLogger _Logger, List<QualityStage> _Stages, int _CurrentStage = -1):
            base(_Logger, _Stages, _CurrentStage)
        {
        }

        public void Update(float elapsedTime)
        { }
    }
}
