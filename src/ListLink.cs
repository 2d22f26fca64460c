using System;

/// <summary>
/// Structure to link the achievement with the page in the book.
/// </summary>
[Serializable]
public struct ListLink
{
  public int Year;
  public int Page;
  public float BookPage;
  public SOAchiement Achievement;

  public ListLink(int y, int p, float bp, SOAchiement a)
  {
    Year = y;
    Page = p;
    BookPage = bp;
    // Achievement is a new instance built from a, not the argument itself.
    Achievement = new SOAchiement(a);
  }
}
