namespace BelneVia.Model
{

  /// <summary>
  /// store data from database from table ExpenseValues establishing the semiproduct model of Expenses Entity
  /// </summary>
  public class Expense
  {

    /// <summary>
    /// Gets or sets the name of the Expense entity used at spreadsheet.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the semiproduct purpose of object.
    /// </summary>
    /// <value>
    /// The object purpose.
    /// </value>
    public string ObjPurpose { get; set; }

    /// <summary>
    /// Gets or sets the type of the factor.
    /// It can be {M = "Нормативные сбросы и выбросы", C = "Мониторинг сбросов и выбросов", T = "Объем отходов", P = "Размещение отходов на территории предприятия"}
    /// </summary>
    /// <value>
    /// The type.
    /// </value>
    public string Type { get; set; }

    /// <summary>
    /// Gets or sets the doc details.
    /// </summary>
    /// <value>
    /// The doc details.
    /// </value>
    public string DocDetails { get; set; }

    /// <summary>
    /// Gets or sets the mastered expend.
    /// </summary>
    /// <value>
    /// The mastered expend.
    /// </value>
    public decimal? MasteredExpend { get; set; }

    /// <summary>
    /// Gets or sets the sum1.
    /// </summary>
    /// <value>
    /// The sum1.
    /// </value>
    public decimal? Sum1 { get; set; }

    /// <summary>
    /// Gets or sets the sum2.
    /// </summary>
    /// <value>
    /// The sum2.
    /// </value>
    public decimal? Sum2 { get; set; }

    /// <summary>
    /// Gets or sets the sum3.
    /// </summary>
    /// <value>
    /// The sum3.
    /// </value>
    public decimal? Sum3 { get; set; }

    /// <summary>
    /// Gets or sets the sum4.
    /// </summary>
    /// <value>
    /// The sum4.
    /// </value>
    public decimal? Sum4 { get; set; }

    /// <summary>
    /// Gets or sets the order field extracted at the tuple of array values
    /// </summary>
    /// <value>
    /// The order.
    /// </value>
    public byte Order { get; set; }
  }
  
}
