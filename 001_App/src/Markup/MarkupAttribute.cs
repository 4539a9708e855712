/*
 * Data types produced by MarkupReader. MarkupAttribute is a name, a value and the quote character
 * that surrounded the value, with '\0' meaning none. MarkupElement adds an ordered list of such
 * attributes as its children. Lookups return null rather than throwing when an index is past the
 * end or a name is absent. The name indexer compares case-insensitively and returns the first
 * match.
 */
using System;
using System.Collections;

namespace Markup
{
  /// <summary>
  /// MarkupReaderを使用したときに格納されるオブジェクトの構造体。
  /// 内包要素を格納。
  /// </summary>
  public class MarkupAttribute : ICloneable
  {
    private string _key;
    private string _val;
    private char _attr;

    /// <summary>
    /// 内包要素が格納されます
    /// </summary>
    public MarkupAttribute(string key, string val, char attr)
    {
      _key = key;
      _val = val;
      _attr = attr;
    }

    public MarkupAttribute() : this("", "", '\0') { }
    public MarkupAttribute(string key, string val) : this(key, val, '\0') { }

    public string Name
    {
      get { return _key; }
      set { _key = value; }
    }

    public string Value
    {
      get { return _val; }
      set { _val = value; }
    }
    public char Quote { get { return _attr; } }
    public virtual object Clone()
    {
      return new MarkupAttribute(_key, _val, _attr);
    }
  }

  /// <summary>
  /// MarkupReaderを使用したときに格納されるオブジェクトの構造体。
  /// 外包要素を格納。
  /// </summary>
  public class MarkupElement : MarkupAttribute
  {
    protected ArrayList children;

    /// <summary>
    /// Clones each child, so the copy's attributes can change without affecting this element.
    /// </summary>
    public override object Clone()
    {
      MarkupElement me = new MarkupElement();
      for (int i = 0; i < children.Count; i++) me.AddChild((MarkupAttribute)this[i].Clone());
      return me;
    }
    public MarkupElement() : base("", "") { this.children = new ArrayList(); }

    public void AddChild(MarkupAttribute el) { this.children.Add(el); }
    public void ClearChildren() { this.children.Clear(); }
    public bool IsEmpty() { return (this.children.Count <= 0); }

    /// <summary>
    /// A null key is ignored and a null value is stored as "". An existing attribute with that name
    /// (compared case-insensitively) keeps its quote and gets only the new value. A new attribute
    /// is added without a quote.
    /// </summary>
    public void SetAttribute(string key, string val, string attr)
    {
      if (key == null) return;
      if (val == null) val = "";
      MarkupAttribute el = this[key];
      if (el == null)
      {
        el = new MarkupAttribute(key, val);
        AddChild(el);
      }
      else
        el.Value = val;

    }

    public int ChildCount { get { return this.children.Count; } }
    public ArrayList Children { get { return this.children; } }
    public MarkupAttribute this[int index] { get { if (index < this.children.Count) return (MarkupAttribute)this.children[index]; else return null; } }
    public MarkupAttribute this[string key] { get { int i = 0; while (this[i] != null) { if (this[i].Name.ToLower().Equals(key.ToLower())) return this[i]; i++; } return null; } }
  }
}
