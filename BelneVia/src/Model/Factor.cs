namespace BelneVia.Model
{
  
  /// <summary>
  /// Store the data of CPTotalFactors entity in a temporary significant way supporting xls creation
  /// </summary>
  public class Factor
  {
    
    /// <summary>
    /// Gets or sets the name of the factor used in spreadsheet.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Factor"/> is org.
    /// </summary>
    /// <value>
    /// <c>true</c> if org; otherwise, <c>false</c>.
    /// </value>
    public bool IsOrg { get; set; }

    /// <summary>
    /// Gets or sets the output.
    /// </summary>
    /// <value>
    /// The output.
    /// </value>
    public decimal? Output { get; set; }
    
    /// <summary>
    /// Gets or sets the burning.
    /// </summary>
    /// <value>
    /// The burning.
    /// </value>
    public decimal? Burning { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [initial dev].
    /// </summary>
    /// <value>
    /// <c>true</c> if [initial dev]; otherwise, <c>false</c>.
    /// </value>
    public bool InitialDev { get; set; }

    /// <summary>
    /// Gets or sets the vc non hc.
    /// </summary>
    /// <value>
    /// The vc non hc.
    /// </value>
    public decimal? VcNonHc { get; set; }

    /// <summary>
    /// Gets or sets the fact factor.
    /// </summary>
    /// <value>
    /// The fact factor.
    /// </value>
    public decimal? FactFactor { get; set; }

    /// <summary>
    /// Gets or sets the s total.
    /// </summary>
    /// <value>
    /// The s total.
    /// </value>
    public decimal? STotal { get; set; }
    
    /// <summary>
    /// Gets or sets the STK.
    /// </summary>
    /// <value>
    /// The STK.
    /// </value>
    public decimal? Stk { get; set; }

    /// <summary>
    /// Gets or sets the s total i.
    /// </summary>
    /// <value>
    /// The s total i.
    /// </value>
    public decimal? STotalI { get; set; }

    /// <summary>
    /// Gets or sets the STK i.
    /// </summary>
    /// <value>
    /// The STK i.
    /// </value>
    public decimal? StkI { get; set; }

    /// <summary>
    /// Gets or sets the burning zle.
    /// Burning for  Waste Landfills
    /// </summary>
    /// <value>
    /// The burning zle.
    /// </value>
    public decimal? BurningZle { get; set; }

    /// <summary>
    /// Gets or sets the burning zm.
    /// Burning for  hazardous concentrated in tailings
    /// </summary>
    /// <value>
    /// The burning zm.
    /// </value>
    public decimal? BurningZm { get; set; }

    /// <summary>
    /// Gets or sets the sum expenses.
    /// </summary>
    /// <value>
    /// The sum expenses.
    /// </value>
    public decimal? SumExpenses { get; set; }

    /// <summary>
    /// Gets or sets the year output.
    /// </summary>
    /// <value>
    /// The year output.
    /// </value>
    public decimal? YearOutput { get; set; }

    /// <summary>
    /// Gets or sets the S total wo reg sys.
    /// STotalPNVForMonNotReg  semiproduct NVOS object non accounted in register system
    /// </summary>
    /// <value>
    /// The S total wo reg sys.
    /// </value>
    public decimal? STotalWoRegSys { get; set; }
  }
}
