/// <summary>
/// Records one use of items and of stones. Each setter stores the count held before use and the
/// count used, and each After property subtracts them when read, so it reflects the latest Set
/// call. The item id and currency type are stored only to be read back.
/// </summary>
public class UseItemData
{
  public const int MstActionRecoveryItemID = 4;
  public const int MstUnitRecoveryItemID = 5;
  public const int MstTimeCrunchItemID = 6;
  public const int MstOneDayTimeCrunchItemID = 100000;
  public const int MstStoneItemID = 1;

  private int _UseItemCount;
  private int _AmountItem;
  private int _UseStoneCount; //利用個数
  private int _AmountStone;  //利用前の所持数

  private int _ItemID;
  private CurrencyType _currencyType;

  public bool Failure;


  public UseItemData()
  {
  }

  public int UseItemCount
  {
    get { return this._UseItemCount; }
  }

  public int BeforeItem
  {
    get { return this._AmountItem; }
  }

  public int AfterItem
  {
    // The result is not clamped: an amount of 3 with a use count of 5 gives -2.
    get { return this._AmountItem - this._UseItemCount; }
  }
 

  public int UseStoneCount
  {
    get { return this._UseStoneCount; }
  }

  public int BeforeStone
  {
    get { return this._AmountStone; }
  }

  public int AfterStone
  {
    get { return this._AmountStone - this._UseStoneCount; }
  }

  public int ItemID
  {
    get { return this._ItemID; }
  }

  public CurrencyType nCurrecyType {
    get {
      return this._currencyType;
    }
    set { this._currencyType = value; }
  }

  /// <summary>
  /// A second call replaces the stored pair rather than adding to it.
  /// </summary>
  public void SetUseItem(int amount, int useCount)
  {
    this._AmountItem = amount;
    this._UseItemCount = useCount;
  }

  public void SetUseStone(int amount, int useCount)
  {
    this._AmountStone = amount;
    this._UseStoneCount = useCount;
  }

  public void SetUseItemID(int id)
  {
    this._ItemID = id;
  }
}
