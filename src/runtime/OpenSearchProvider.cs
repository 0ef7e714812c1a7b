/*
 * Builds a search provider from an OpenSearch description document and fetches its results. Create
 * downloads the description through CreateTemplate, which reads the short name, description,
 * image, tags and the search services from its Url elements into a Template that the constructor
 * copies. GetTemplate instead shares one template task per description URL. Instance requests pass
 * through DelayRequest, which spaces the requests of one provider at least 200 ms apart.
 * DoWebRequestXml returns parsed XML, while DoWebRequestJson turns suggestion results into
 * SearchItem entries through ParseJson.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    public class OpenSearchProvider : SearchProvider
    {
        /// <summary>
        /// Plain holder for what CreateTemplate reads from one description document before a
        /// provider exists.
        /// </summary>
        internal class Template
        {
            internal string ShortName;
            internal string Description;
            internal string ImageUrl;
            internal string Tags;
            internal List<SearchService> SearchServices = new List<SearchService>();
        }

        private readonly string _descriptionUrl;
        /// <summary>
        /// Returns null when the description could not be fetched or read, so callers must check
        /// the result.
        /// </summary>
        internal static async Task<OpenSearchProvider> Create(string url, Connection connection)
        {
            var tmpl = await CreateTemplate(url, connection);
            return tmpl != null
                ? new OpenSearchProvider(connection, url, tmpl)
                : null;
        }

        /// <summary>
        /// Starts at MinValue so the first request is never delayed.
        /// </summary>
        private DateTime _lastRequest = DateTime.MinValue;
        internal OpenSearchProvider(Connection connection, string descriptionUrl, Template template) : base(connection)
        {
            _descriptionUrl = descriptionUrl;
            // With sorting off, OrderedId of a Match whose SearchProvider is this provider reduces
            // to the padded priority alone.
            SortingEnabled = false;
            ShortName = template.ShortName;
            Description = template.Description;
            ImageUrl = template.ImageUrl;
            Tags = template.Tags;
            Services.AddRange(template.SearchServices);
        }

        public string DescriptionUrl
        {
            get { return _descriptionUrl; }
        }

        /// <summary>
        /// Blocks the calling thread before the request starts, since DelayRequest waits with
        /// Thread.Sleep rather than an awaited delay.
        /// </summary>
        internal Task<XmlDocument> DoWebRequestXml(string url, CancellationToken ct)
        {
            DelayRequest();
            return DoWebRequestXml(url, Connection, ct);
        }

        internal static async Task<XmlDocument> DoWebRequestXml(string url, Connection connection, CancellationToken ct)
        {
            // Returns null without sending a request when cancellation is already requested. It
            // also returns null on an unsuccessful or empty response or on any exception. The
            // warning about a missing document is skipped when cancellation caused it.
            using (new Footprint(null, "url=", url))
            {
                if (!ct.IsCancellationRequested)
                {
                    try
                    {
                        string response;
                        bool isSuccessful;
                        using (var responseData = await WebUtil.SendHttpRequestAsync(url, connection, "GET",
                                   false, null,
                                   false,
                                   3000, true, false, true, true, ct))
                        {
                            isSuccessful = responseData.IsSuccessful;
                            response = responseData.ContentString;
                        }
                        if (isSuccessful && response.IsSet())
                        {
                            var reader = new StringReader(response);
                            // DTDs are skipped instead of rejected, so a description with a
                            // DOCTYPE still loads. With no resolver set, no external resources are
                            // fetched while loading.
                            XmlReaderSettings settings = new XmlReaderSettings();
                            settings.DtdProcessing = DtdProcessing.Ignore;
                            settings.ValidationType = ValidationType.None;
                            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                            {
                                var xmlDom = new XmlDocument();
                                xmlDom.XmlResolver = null;
                                xmlDom.Load(xmlReader);
                                return xmlDom;
                            }
                        }
                        else if (!ct.IsCancellationRequested)
                        {
                            Log.Warn("No XML document available.");
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Warn("Failed to request url: " , url , "\r\n" , e);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Expects the suggestion array [query, titles, descriptions, urls]. A root with fewer than
        /// four elements yields an empty list, and a root that is not an array throws from
        /// GetArrayLength. Example: ["sal", ["Sales","Salary"], ["Sales data"], ["u1"]] yields
        /// Sales with its description and u1, while Salary has neither a URL nor a description at
        /// its index.
        /// </summary>
        public List<SearchItem> ParseJson(string jsonText, CancellationToken ct)
        {
            var list = new List<SearchItem>();
            using var document = JsonDocument.Parse(jsonText);
            var root = document.RootElement;
            var rootArrSize = document.RootElement.GetArrayLength();
            if (rootArrSize < 4)
            {
                // Let's abort and act like we didn't receive any results
                return list;
            }
            // Titles drive the result; descriptions and URLs are matched to them by index and may
            // be shorter lists.
            var titles = new List<string>();
            var titlesArr = root[1];
            foreach (var titleEntry in titlesArr.EnumerateArray())
            {
                titles.Add(titleEntry.GetString());
            }
            var descriptions = new List<string>();
            var descriptionsArr = root[2];
            foreach (var descriptionEntry in descriptionsArr.EnumerateArray())
            {
                descriptions.Add(descriptionEntry.GetString());
            }
            var urls = new List<string>();
            var urlsArr = root[3];
            foreach (var urlEntry in urlsArr.EnumerateArray())
            {
                urls.Add(urlEntry.GetString());
            }
            if (titles.Count > 0)
            {
                for (var i = 0; i < titles.Count; i++)
                {
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }
                    var title = titles[i];
                    string url = null;
                    // Without a URL at this index, the first ClassicCanvasSearchService builds one
                    // from the title through its search node; with no such service the URL stays
                    // null.
                    if (i >= urls.Count)
                    {
                        Log.Warn("Creating full search URL. Missing URL for title: ", title);
                        foreach (var searchService in this.Services)
                        {
                            if (searchService is ClassicCanvasSearchService)
                            {
                                var node = ((ClassicCanvasSearchService) searchService).GetSearchNode(this, title);
                                url = node.Url;
                                Log.Warn("Creating full search URL. Missing URL for title: ", title);
                                break;
                            }
                        }
                    }
                    else
                    {
                        url = urls[i];
                    }

                    string description = null;
                    if (i < descriptions.Count)
                        description = descriptions[i];

                    // A title left without a usable URL is skipped with a warning.
                    if (url.IsSet())
                    {
                        list.Add(new SearchItem
                        {
                            Title = title,
                            Description = description,
                            Url = url
                        });
                    }
                    else
                    {
                        Log.Warn("Skipping search item, no URL for title: ", title);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Example: if the last request was 50 ms ago, the thread sleeps 150 ms. The timestamp is
        /// taken after the sleep, so the next call measures from the moment this wait ended.
        /// </summary>
        private void DelayRequest()
        {
            var waitTime = TimeSpan.FromMilliseconds(200) - (DateTime.Now - _lastRequest);
            if (waitTime > TimeSpan.Zero)
            {
                Thread.Sleep(waitTime);
            }
            _lastRequest = DateTime.Now;
        }


        /// <summary>
        /// Unlike the XML variant, this method has no try/catch, so errors from the request or from
        /// ParseJson reach the caller. An unsuccessful or empty response, or cancellation before
        /// sending, gives an empty list.
        /// </summary>
        internal async Task<List<SearchItem>> DoWebRequestJson(string url, CancellationToken ct)
        {
            using (new Footprint(null, "url=", url))
            {
                DelayRequest();
                if (!ct.IsCancellationRequested)
                {
                    string response;
                    bool isSuccessful;
                    using (var responseData = await WebUtil.SendHttpRequestAsync(
                               url, Connection,
                               "GET", false, null, false,
                               120000, true, false, true, true, ct))
                    {
                        isSuccessful = responseData.IsSuccessful;
                        response = responseData.ContentString;

                    }

                    if (isSuccessful && response.IsSet())
                    {
                        return ParseJson(response, ct);
                    }
                }
                return new List<SearchItem>();
            }
        }

        /// <summary>
        /// Needs a manager that maps the "ns" prefix. Returns the text of the first matching
        /// descendant, or an empty string when none exists.
        /// </summary>
        internal static string GetDescendantTag(XmlNode node, XmlNamespaceManager manager, string tagName)
        {
            var descendant = node.SelectSingleNode("descendant::ns:" + tagName, manager);
            if (descendant == null) return "";
            return descendant.InnerText;
        }

        /// <summary>
        /// Returns an empty string both for a node without attributes and for a missing attribute,
        /// so callers cannot tell these cases from an empty value.
        /// </summary>
        internal static string GetAttributeValue(XmlNode node, string attributeName)
        {
            if (node.Attributes != null)
            {
                var attribute = node.Attributes[attributeName];
                if (attribute != null)
                {
                    return attribute.Value;
                }
            }
            return "";
        }

        /// <summary>
        /// Holds the creation task rather than its result, so concurrent callers for one URL share
        /// a single download. Entries are never removed here, so a null result stays cached for
        /// that URL.
        /// </summary>
        private static Dictionary<string, Task<Template>> __templates = new Dictionary<string, Task<Template>>();
        internal static async Task<Template> GetTemplate(string descriptionUrl, Connection connection)
        {
            Task<Template> template;
            lock (__templates)
            {
                if (!__templates.ContainsKey(descriptionUrl))
                {
                    __templates.Add(descriptionUrl, CreateTemplate(descriptionUrl, connection));
                }
                template = __templates[descriptionUrl];
            }
            // Awaited outside the lock.
            return await template;
        }
        internal static async Task<Template> CreateTemplate(string descriptionUrl, Connection connection)
        {
            using (new Footprint(null, ", descriptionUrl=" + descriptionUrl))
            {
                try
                {
                    var xmlDom = await DoWebRequestXml(descriptionUrl, connection, CancellationToken.None);
                    if (xmlDom != null)
                    {

                        var template = new Template();
                        var manager = new XmlNamespaceManager(xmlDom.NameTable);
                        // The root is first looked up in this namespace and, if absent, in the
                        // second OpenSearch namespace URI. The "ns" prefix stays the same, so the
                        // later queries need no change.
                        manager.AddNamespace("ns", "http://a9.com/-/spec/opensearch/1.1/");
                        var descriptionNodes = xmlDom.SelectNodes("/ns:OpenSearchDescription", manager);
                        if (descriptionNodes == null || descriptionNodes.Count == 0)
                        {
                            manager.RemoveNamespace("ns", "http://a9.com/-/spec/opensearch/1.1/");
                            manager.AddNamespace("ns", "http://www.opensearch.org/Specifications/OpenSearch/1.1");
                            descriptionNodes = xmlDom.SelectNodes("/ns:OpenSearchDescription", manager);
                        }

                        if (descriptionNodes != null)
                        {
                            // Only the first description node is read, because both paths at the
                            // end of this body break out of the loop.
                            foreach (XmlNode descriptionNode in descriptionNodes)
                            {
                                template.ShortName = GetDescendantTag(descriptionNode, manager, "ShortName");
                                template.Description = GetDescendantTag(descriptionNode, manager, "Description");
                                template.ImageUrl = GetDescendantTag(descriptionNode, manager, "Image");
                                template.Tags = GetDescendantTag(descriptionNode, manager, "Tags");

                                var urlElements = descriptionNode.SelectNodes("ns:Url", manager);
                                OpenSearchTypeAheadService coSearchService = null;
                                if (urlElements != null)
                                {
                                    foreach (XmlNode urlNode in urlElements)
                                    {
                                        var type = GetAttributeValue(urlNode, "type");
                                        var urlTemplate = GetAttributeValue(urlNode, "template");
                                        // Each text/html element adds one classic service. Of the
                                        // suggestion types, XML always wins: a json element
                                        // followed by an xml element ends with the XML service,
                                        // and an xml element followed by a json element keeps the
                                        // XML one.
                                        switch (type)
                                        {
                                            case "text/html":
                                                // Do not use "type" (e.g. "contentType"), "method" is not yet used
                                                template.SearchServices.Add(new ClassicCanvasSearchService(urlTemplate, "{searchTerms}", CanvasAppType.BrowserURL));
                                                break;
                                            case "application/x-suggestions+xml":
                                                // We prefer XML since it has item categories and descriptions
                                                coSearchService = new OpenSearchTypeAheadService(urlTemplate, type);
                                                break;
                                            case "application/x-suggestions+json":
                                                if (coSearchService != null)
                                                {
                                                    break;
                                                }

                                                coSearchService = new OpenSearchTypeAheadService(urlTemplate, type);
                                                break;
                                            default:
                                                Log.Warn("Unknown/unsupported search type: ", type, ", Url of search provider: " + urlTemplate);
                                                break;
                                        }
                                    }
                                }
                                if (coSearchService == null)
                                {
                                    // Stop looking for search providers, this resides in the last node (DescriptionNode)
                                    break;
                                }
                                // The type-ahead service, if any, is added after all classic
                                // services.
                                template.SearchServices.Add(coSearchService);
                                break;
                            }
                        }
                        // A parsed document without a matching root still yields a template, with
                        // null fields and no services.
                        return template;
                    }
                }
                catch (Exception e)
                {
                    Log.Warn("Failed to resolve OpenSearch services\r\n" , e);
                }
                return null;
            }
        }

        public string Description { get; private set; }
        public string Tags { get; private set; }
        /// <summary>
        /// ShortName alone has a public setter; Description and Tags change only in the
        /// constructor.
        /// </summary>
        public string ShortName { get; set; }
    }
}
