/*
 * Extends IRptBase with three nullable figures and a merge flag, and IRpt2TPLogic takes it as
 * input.
 */
using CaltaVia;
using CaltaVia.ApplicationFacade;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface IRpt2TP : IRptBase
    {
        short? NExpDispFasil { get; set; }

        short? NExpBadDispFasil { get; set; }

        decimal? SExpDispFasil { get; set; }

        bool MergeRpt { get; set; }
    }
}
