/*
 * Loads building definitions from an XML text resource into two dictionaries: building models
 * keyed by their ID, and building instances keyed by their ID, each instance pointing at a model
 * through ModelID. Each element is parsed by a small class whose Parse fills get-only properties
 * from XML attributes. On failure Parse logs the error and returns false instead of throwing.
 * BuildingsInfo.Parse reads skyscraper, commercial and house models, then building instances, and
 * stops at the first element that fails.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using System.Xml.Linq;
using System.IO;
using System;
using System.Globalization;

/// <summary>
/// A placed building as listed in the XML. SpawnGarage looks it up by ID, and ModelID names an
/// entry in BuildingsInfo.BuildingModels.
/// </summary>
public class BuildingInstance
{
    public string ID { get; private set; }
    public string ModelID { get; private set; }

    public BuildingInstance()
    {
        ID = null;
        ModelID = null;
    }

    public bool Parse(XElement buildingInstanceElem)
    {
        try
        {
            // A missing attribute makes Attribute return null, so the Value access throws and the
            // catch turns it into a logged false. ID may already be set when ModelID is the one
            // missing.
            ID = buildingInstanceElem.Attribute("ID").Value;
            ModelID = buildingInstanceElem.Attribute("ModelID").Value;

            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("ERROR: Caught an exception when parsing building instance element. The exception is: " + e);

            return false;
        }
    }
}

public class BuildingModel
{
    public string Path { get; private set; }
    public string ID { get; private set; }

    public BuildingModel()
    {
        Path = null;
        ID = null;
    }

    /// <summary>
    /// Virtual so the storey-height subclasses can read their extra attribute after this base step
    /// succeeds.
    /// </summary>
    public virtual bool Parse(XElement modelElem)
    {
        try
        {
            Path = modelElem.Attribute("Path").Value;
            ID = modelElem.Attribute("ID").Value;

            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("ERROR: Caught an exception when parsing building model. The exception is: " + e);

            return false;
        }
    }
}

public class SkyscraperModel : BuildingModel
{
    public float StoreyHeightMultiplier { get; private set; }
    public SkyscraperModel() : base() { }
    public override bool Parse(XElement modelElem)
    {
        try
        {
            if (base.Parse(modelElem))
            {
                // The invariant culture makes a value such as "1.5" parse as one and a half under
                // any system locale. A missing or non-numeric attribute throws and ends in the
                // catch below.
                StoreyHeightMultiplier = Convert.ToSingle(modelElem.Attribute("StoreyHeightMultiplier").Value, CultureInfo.InvariantCulture);

                return true;
            }
            else
            {
                // Reached when the base Path or ID parse failed; the base has already logged its
                // own exception.
                Debug.LogError("ERROR: Failed to parse base BuildingModel in SkyscraperModel, returning false.");
                return false;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("ERROR: Caught an exception when parsing skyscraper model. The exception is: " + e);

            return false;
        }
    }
}

public class CommercialModel : BuildingModel
{
    public float StoreyHeightMultiplier { get; private set; }
    public CommercialModel() : base() { }

    public override bool Parse(XElement modelElem)
    {
        try
        {
            if (base.Parse(modelElem))
            {
                StoreyHeightMultiplier = Convert.ToSingle(modelElem.Attribute("StoreyHeightMultiplier").Value, CultureInfo.InvariantCulture);

                return true;
            }
            else
            {
                Debug.LogError("ERROR: Failed to parse base BuildingModel in CommercialModel, returning false.");
                return false;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("ERROR: Caught an exception when parsing commercial model. The exception is: " + e);

            return false;
        }
    }
}

/// <summary>
/// Houses need no attribute beyond Path and ID, so the base Parse is used unchanged.
/// </summary>
public class HouseModel : BuildingModel
{
    public HouseModel() : base() { }
}

public class BuildingsInfo
{
    public Dictionary<string, BuildingModel> BuildingModels { get; private set; } = new Dictionary<string, BuildingModel>();
    public Dictionary<string, BuildingInstance> Buildings { get; private set; } = new Dictionary<string, BuildingInstance>();

    /// <summary>
    /// filePath is a Resources path without extension. If the resource is missing, the cast gives
    /// null and textAsset.text throws. This method has no catch, so that exception, XML errors and
    /// duplicate IDs all reach the caller.
    /// </summary>
    public bool Parse(string filePath)
    {
        TextAsset textAsset = (TextAsset)Resources.Load(filePath);

        //Read the text from the file, using LINQ.
        XDocument xmlDocument = XDocument.Parse(textAsset.text);

        //Get skyscrapers that use a storey height multiplier.
        var skyscraperModels = xmlDocument.Root.Element("Models").Descendants("SkyscraperModel").ToList();
        // Descendants finds these elements at any depth under Models. All three model kinds share
        // one dictionary, so Add throws on an ID repeated across kinds as well as within one.
        for(int i = 0; i < skyscraperModels.Count; i++)
        {
            SkyscraperModel model = new SkyscraperModel();
            if(model.Parse(skyscraperModels[i]))
            {
                BuildingModels.Add(model.ID, model);
            }
            else
            {
                Debug.LogError(string.Format("ERROR: Failed to parse skyscraper model index {0}. Perhaps the XML is malformed?", i));

                // Returning at the first bad element leaves everything added so far in the
                // dictionaries.
                return false;
            }
        }

        //Get commercial buildings that use a storey height multiplier.
        var commercialModels = xmlDocument.Root.Element("Models").Descendants("CommercialModel").ToList();
        for (int i = 0; i < commercialModels.Count; i++)
        {
            CommercialModel model = new CommercialModel();
            if (model.Parse(commercialModels[i]))
            {
                BuildingModels.Add(model.ID, model);
            }
            else
            {
                Debug.LogError(string.Format("ERROR: Failed to parse commercial model index {0}. Perhaps the XML is malformed?", i));

                return false;
            }
        }

        //Get houses.
        var houseModels = xmlDocument.Root.Element("Models").Descendants("HouseModel").ToList();
        for (int i = 0; i < houseModels.Count; i++)
        {
            HouseModel model = new HouseModel();
            if (model.Parse(houseModels[i]))
            {
                BuildingModels.Add(model.ID, model);
            }
            else
            {
                Debug.LogError(string.Format("ERROR: Failed to parse house model index {0}. Perhaps the XML is malformed?", i));

                return false;
            }
        }

        //Parse buildings.
        var buildingInstanceNodes = xmlDocument.Root.Element("Buildings").Descendants("BuildingInstance").ToList();
        for (int i = 0; i < buildingInstanceNodes.Count; i++)
        {
            BuildingInstance buildingInstance = new BuildingInstance();
            if (buildingInstance.Parse(buildingInstanceNodes[i]))
            {
                // Instance IDs must be unique as well; a repeated ID makes Add throw out of Parse.
                Buildings.Add(buildingInstance.ID, buildingInstance);
            }
            else
            {
                Debug.LogError(string.Format("ERROR: Failed to parse building instance index {0}. Perhaps the XML is malformed?", i));

                return false;
            }
        }

        return true;
    }
}
