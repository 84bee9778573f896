// Stand-in for Autodesk Revit's API (RevitAPI.dll / RevitAPIUI.dll): materials, colours and
// appearance assets (Autodesk.Revit.DB.Visual).
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB.Visual;

namespace Autodesk.Revit.DB
{
    public class Color
    {
        private readonly byte red, green, blue;

        public Color(byte red, byte green, byte blue)
        {
            this.red = red; this.green = green; this.blue = blue;
            IsValid = true;
        }

        private Color() { }

        // The "no colour" value, as Revit gives for an override that sets none.
        public static Color InvalidColorValue => new Color();

        public bool IsValid { get; }
        public byte Red => IsValid ? red : throw new InvalidOperationException("The color is not valid.");
        public byte Green => IsValid ? green : throw new InvalidOperationException("The color is not valid.");
        public byte Blue => IsValid ? blue : throw new InvalidOperationException("The color is not valid.");
    }

    public class Material : Element
    {
        private Material() { }

        // As Revit: makes a material of that name in the document and returns its id.
        public static ElementId Create(Document document, string name)
        {
            Material material = new Material();
            material.Name = name;
            return document.AddElement(material);
        }

        public Color Color { get; set; } = new Color(127, 127, 127);
        public int Shininess { get; set; }
        public int Transparency { get; set; }
        public ElementId AppearanceAssetId { get; set; } = ElementId.InvalidElementId;
    }

    public class AppearanceAssetElement : Element
    {
        private readonly Asset renderingAsset;

        /// <summary>
        /// In Revit these are made only through AppearanceAssetElement.Create in a document. Here
        /// any asset can be wrapped directly, and the element takes the asset's name.
        /// </summary>
        public AppearanceAssetElement(Asset renderingAsset)
        {
            this.renderingAsset = renderingAsset;
            Name = renderingAsset.Name;
        }

        public Asset GetRenderingAsset() => renderingAsset;
    }
}

namespace Autodesk.Revit.DB.Visual
{
    public class AssetProperty
    {
        private readonly List<AssetProperty> connectedProperties;

        public AssetProperty(string name, params AssetProperty[] connectedProperties)
        {
            Name = name;
            this.connectedProperties = new List<AssetProperty>(connectedProperties);
        }

        public string Name { get; }
        public int NumberOfConnectedProperties => connectedProperties.Count;
        public AssetProperty GetConnectedProperty(int index) => connectedProperties[index];
    }

    public class Asset : AssetProperty
    {
        private readonly List<AssetProperty> properties;

        public Asset(string name, IEnumerable<AssetProperty> properties) : base(name)
        {
            this.properties = new List<AssetProperty>(properties);
        }

        public int Size => properties.Count;
        public AssetProperty this[int index] => properties[index];
    }

    public class AssetPropertyString : AssetProperty
    {
        public AssetPropertyString(string name, string value, params AssetProperty[] connectedProperties) : base(name, connectedProperties)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class AssetSet : IEnumerable
    {
        private readonly List<Asset> assets;

        internal AssetSet(IEnumerable<Asset> assets) { this.assets = new List<Asset>(assets); }

        public IEnumerator GetEnumerator() => assets.GetEnumerator();
    }

    public enum AssetType
    {
        Appearance = 4,
    }
}
