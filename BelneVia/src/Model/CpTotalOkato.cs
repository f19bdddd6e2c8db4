namespace BelneVia.Model
{
  /// <summary>
  /// Storing of CPTotalOutato totalized per budget of referrenced Okato
  /// </summary>
  public class CpTotalOkato
  {
    /// <summary>
    /// Gets or sets the identifier of CPTotalOkatoEntity.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    public string Id { get; set; }
    /// <summary>
    /// Gets or sets the calculate payment identifier.
    /// </summary>
    /// <value>
    /// The calculate payment identifier.
    /// </value>
    public string CalcPaymentId { get; set; }

    /// <summary>
    /// Gets or sets the year.
    /// </summary>
    /// <value>
    /// The year.
    /// </value>
    public short Year { get; set; }
    
    /// <summary>
    /// Gets or sets the okato identifier.
    /// </summary>
    /// <value>
    /// The okato identifier.
    /// </value>
    public string OkatoId { get; set; }
    
    /// <summary>
    /// Gets or sets the code.
    /// </summary>
    /// <value>
    /// The code.
    /// </value>
    public string Code { get; set; }
    
    /// <summary>
    /// Gets or sets the oktmo code.
    /// </summary>
    /// <value>
    /// The oktmo code.
    /// </value>
    public string OktmoCode { get; set; }
    
    /// <summary>
    /// Gets or sets the short name of the organisation of the calculation.
    /// </summary>
    public string OrgName { get; set; }
    
    /// <summary>
    /// Gets or sets the order number.
    /// </summary>
    /// <value>
    /// The order number corresponds to descriptive position at formview and database view of CPTotalOkato
    /// </value>
    public short LineNum { get; set; }
    
    /// <summary>
    /// Gets or sets the BCC.
    /// </summary>
    /// <value>
    /// The BCC.
    /// </value>
    public string Bcc { get; set; }

    /// <summary>
    /// Gets or sets the S action.
    /// </summary>
    /// <value>
    /// The S action.
    /// </value>
    public decimal SAction { get; set; }
    
    /// <summary>
    /// Gets or sets the S social.
    /// </summary>
    /// <value>
    /// The S social.
    /// </value>
    public decimal SSocial { get; set; }
    
    /// <summary>
    /// Gets or sets the S sewage.
    /// </summary>
    /// <value>
    /// The S sewage.
    /// </value>
    public decimal SSewage { get; set; }
  }
}
