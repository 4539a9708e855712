/*
 * Holds the configurable tag and attribute names of the indicator definition markup, one string
 * per name, as read-only properties. The constructor fills each one through ResolveOrDefault,
 * passing a settings key and a lowercase default such as "indicator" or "expression". Resolve
 * writes the same 25 values back under the same keys into a new DataNode named by the base's
 * fallback and appends it to the given node. Every key that Resolve writes is one the constructor
 * reads, so a new tag needs a field, a property, a constructor line and a Resolve line with the
 * same key.
 */
using Xml;

namespace App.Settings
{
  internal class IndicatorSettings : BaseResolver
  {
    /// <summary>
    /// The Conversion parsers lowercase element and attribute names before comparing them with
    /// AppContext.Host properties of these names, so a value used there can only match if it is all
    /// lowercase. Closing tags are matched as "/" followed by the value.
    /// </summary>
    string _indicator;
    string _class;
    string _prc;
    string _vol;
    string _osc;
    string _on;
    string _full;
    string _chart;
    string _value;
    string _osc_c;
    string _title;
    string _expression;
    string _visualstyle;
    string _color;
    string _type;
    string _oscclass;
    string _range;
    string _1d0;
    string _1d1;
    string _vd0vd;
    string _vd0;
    string _vdvd;
    /// <summary>
    /// TitleTag and OscillatorTitleTag share the default "title"; configuring one does not change
    /// the other.
    /// </summary>
    string _otitle;
    string _user_func;
    string _name;


    // 実際にクラスにデータを格納するときにKeyとして使用する名前
    public string IndicatorTag { get { return _indicator; } }
    /// <summary>
    /// The parsers use ClassTag both as the attribute that carries an indicator's class and as a
    /// hashtable key. They compare that attribute's lowercased value with PriceTag, VolumeTag or
    /// OscillatorTag.
    /// </summary>
    public string ClassTag { get { return _class; } }
    public string PriceTag { get { return _prc; } }
    public string VolumeTag { get { return _vol; } }
    public string OscillatorTag { get { return _osc; } }
    public string OnTag { get { return _on; } }
    public string FullTag { get { return _full; } }
    public string ChartTag { get { return _chart; } }
    public string ValueTag { get { return _value; } }
    public string IndicatorOscillatorClassTag { get { return _osc_c; } }
    public string TitleTag { get { return _title; } }
    public string ExpressionTag { get { return _expression; } }
    public string VisualStyleTag { get { return _visualstyle; } }
    public string ColorTag { get { return _color; } }
    public string StyleTypeTag { get { return _type; } }
    public string OscillatorClassTag { get { return _oscclass; } }
    public string RangeTag { get { return _range; } }
    public string Range10Tag { get { return _1d0; } }
    public string Range11Tag { get { return _1d1; } }
    public string RangeV0VTag { get { return _vd0vd; } }
    public string RangeV0Tag { get { return _vd0; } }
    public string RangeVVTag { get { return _vdvd; } }
    public string OscillatorTitleTag { get { return _otitle; } }
    public string UserFunctionTag { get { return _user_func; } }
    public string NameTag {  get { return _name; } }

    public IndicatorSettings(DataNode md, string node_name)
      : base(md, node_name)
    {
      _indicator = ResolveOrDefault(md,"Indicator", "indicator");
      _class = ResolveOrDefault(md,"Indicator_Class", "class");
      _prc = ResolveOrDefault(md,"Indicator_Class_Price", "prc");
      _vol = ResolveOrDefault(md,"Indicator_Class_Volume", "vol");
      _osc = ResolveOrDefault(md,"Indicator_Class_Oscillator", "osc");
      _on = ResolveOrDefault(md,"Indicator_On", "on");
      _full = ResolveOrDefault(md,"Indicator_On_Full", "full");
      _chart = ResolveOrDefault(md,"Indicator_On_Chart", "chart");
      _value = ResolveOrDefault(md,"Indicator_On_Value", "value");
      _osc_c = ResolveOrDefault(md,"Indicator_OscillatorClass", "osc_c");
      _title = ResolveOrDefault(md,"Indicator_Title", "title");
      _expression = ResolveOrDefault(md,"CommonEle_Expression", "expression");
      _visualstyle = ResolveOrDefault(md,"Indicator_VisualStyle", "visualstyle");
      _color = ResolveOrDefault(md,"Indicator_VisualStyle_Color", "color");
      _type = ResolveOrDefault(md,"Indicator_VisualStyle_Type", "type");
      _oscclass = ResolveOrDefault(md,"OscillatorClass", "oscclass");
      _range = ResolveOrDefault(md,"OscillatorClass_Range", "range");
      _1d0 = ResolveOrDefault(md,"OscillatorClass_Range_1-0", "1-0");
      _1d1 = ResolveOrDefault(md,"OscillatorClass_Range_1-1", "1-1");
      _vd0vd = ResolveOrDefault(md,"OscillatorClass_Range_V-0-V", "v-0-v");
      _vd0 = ResolveOrDefault(md,"OscillatorClass_Range_V-0", "v-0");
      _vdvd = ResolveOrDefault(md,"OscillatorClass_Range_V-V", "def");
      _otitle = ResolveOrDefault(md,"OscillatorClass_Title", "title");
      _user_func = ResolveOrDefault(md,"UserFunction", "user-func");
      _name = ResolveOrDefault(md,"CommonAttr_Name", "name");
    }

    /// <summary>
    /// Builds a fresh node on every call, so calling Resolve twice on the same parent appends two
    /// copies rather than updating one.
    /// </summary>
    public override void Resolve(DataNode cn)
    {
      DataNode map = new DataNode();
      map.Name = fallback;
      map["Indicator"] = _indicator;
      map["Indicator_Class"] = _class;
      map["Indicator_Class_Price"] = _prc;
      map["Indicator_Class_Volume"] = _vol;
      map["Indicator_Class_Oscillator"] = _osc;
      map["Indicator_On"] = _on;
      map["Indicator_On_Full"] = _full;
      map["Indicator_On_Chart"] = _chart;
      map["Indicator_On_Value"] = _value;
      map["Indicator_OscillatorClass"] = _osc_c;
      map["Indicator_Title"] = _title;
      // Written under "CommonEle_Expression", the key the constructor reads, so a saved value is
      // picked up again.
      map["CommonEle_Expression"] = _expression;
      map["Indicator_VisualStyle"] = _visualstyle;
      map["Indicator_VisualStyle_Color"] = _color;
      map["Indicator_VisualStyle_Type"] = _type;
      map["OscillatorClass"] = _oscclass;
      map["OscillatorClass_Range"] = _range;
      map["OscillatorClass_Range_1-0"] = _1d0;
      map["OscillatorClass_Range_1-1"] = _1d1;
      map["OscillatorClass_Range_V-0-V"] = _vd0vd;
      map["OscillatorClass_Range_V-0"] = _vd0;
      map["OscillatorClass_Range_V-V"] = _vdvd;
      map["OscillatorClass_Title"] = _otitle;
      map["UserFunction"] = _user_func;
      // Written under "CommonAttr_Name", the key the constructor reads.
      map["CommonAttr_Name"] = _name;

      cn.AddNode(map);
    }
  }
}
