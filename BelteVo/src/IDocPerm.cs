/*
 * Two COM interfaces for data under an IDocument, which creates IDocPerm through AddNewPerm.
 * IDocPerm carries object and waste identifiers and a set of doubles, and AddNewPermPdVYears adds
 * child IDocPermPdVYears rows, each tagged with an int EpdvYear. The Epdv values therefore come as
 * one row per year, while the Evsv values, including four numbered ones, sit directly on IDocPerm.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
  [Guid("f75d2df3-d1db-4533-9bd2-4a6e0c5f9ca3")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [System.Security.SuppressUnmanagedCodeSecurity]
  public interface IDocPerm
  {
    string OBJ_ID { get; set; }

    string WASTE_ID { get; set; }

    string NONE_FKKO_NAME { get; set; }

    double EpdvTy { get; set; }

    double EpdvGs { get; set; }

    double EvsvTy { get; set; }

    double EvsvGs { get; set; }

    double Evsv1 { get; set; }

    double Evsv2 { get; set; }

    double Evsv3 { get; set; }

    double Evsv4 { get; set; }
    
    IDocPermPdVYears AddNewPermPdVYears();

  }

  [Guid("4dd1affa-55e5-458d-9669-e59f0c89095c")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [System.Security.SuppressUnmanagedCodeSecurity]
  public interface IDocPermPdVYears
  {
    int EpdvYear { get; set; }

    double EpdvTy { get; set; }

    double Epdv1 { get; set; }

    double Epdv2 { get; set; }

    double Epdv3 { get; set; }

    double Epdv4 { get; set; }
  }
}
