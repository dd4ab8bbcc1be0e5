// Example: seeds a stand-in site, then calls the libraries 007, 005, 010 and 011 once each and prints what came back.
using System;
using System.IO;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using NLog;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf;
using ZALNEVIO.Labs.ProjektRepository.Ontology;
using ZALNEVIO.Labs.SharePoint.Extensions;
using ZALNEVIO.Labs.SharePoint.Logger;

class Program
{
    static void Main(string[] args)
    {
        string owl = args.Length > 0 ? args[0] : "rivers.owl";
        string work = Path.Combine(Path.GetTempPath(), "library-example");
        Directory.CreateDirectory(work);

        // 007: add individuals (with de/en labels after a tab) to a copy of the ontology file
        string saved = Path.Combine(work, "rivers.owl");
        IndividualImporter importer = new IndividualImporter(owl);
        importer.CreateNodes("River", "Rhein\tRhein\tRhine\nDonau\tDonau\tDanube", "\t", saved);
        Console.WriteLine("007 classes: " + string.Join(", ", IndividualImporter.GetClasses(importer.XmlDoc)));
        Console.WriteLine("007 added " + importer.GetCountAddedIndividuals() + ", already there " + importer.GetCountDoubleIndividuals() + ", saved to " + saved);

        // 005: parse the saved file
        IOntology ontology = new RdfXmlParser().Load(saved);
        Console.WriteLine("005 ontology " + ontology.Label + ": top classes " + string.Join(", ", ontology.Thing.SubClasses.Select(c => c.Label))
            + "; individuals " + string.Join(", ", ontology.Individuals.Select(i => i.Label["de"] + "/" + i.Label["en"])));

        // 010: a stand-in site collection with a list, searched by field value
        SPWebApplication application = new SPWebApplication();
        application.IisSettings[SPUrlZone.Default] = new SPIisSettings { Path = new DirectoryInfo(work) };
        SPSite site = application.Sites.Add("http://localhost/sites/example", @"EXAMPLE\owner", "owner@localhost");
        SPList rivers = site.RootWeb.Lists[site.RootWeb.Lists.Add("Rivers", "", SPListTemplateType.GenericList)];
        foreach (string title in new[] { "Rhein", "Donau", "rhein" })
        {
            SPListItem item = rivers.AddItem();
            item["Title"] = title;
            item.UnsafeUpdate();
        }
        Console.WriteLine("010 FindItems(Title, RHEIN): " + rivers.FindItems("Title", "RHEIN").Count() + " items, by " + site.RootWeb.CurrentUser.ToCamlCompareString()
            + "; created by owner: " + rivers.GetItemsCreatedByUser(site.Owner).Count);

        // 011: log through NLog (default config beside the web application) and the ULS trace
        SPLogger logger = new SPLogger(application);
        logger.Log(LogLevel.Info, "example started");
        logger.Log(LogLevel.Error, "example failed on purpose", new InvalidOperationException("no river"), false);
        LogManager.Flush();
        Console.WriteLine("011 NLog file: " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SPCampusLog.txt"));
        Console.WriteLine("011 ULS trace: " + File.ReadAllLines(Path.Combine(SPDiagnosticsService.Local.LogLocation, "ULS.log")).Last());
    }
}
