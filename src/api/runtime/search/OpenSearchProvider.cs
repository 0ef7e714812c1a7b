/*
 * Builds search providers from OpenSearch description XML and turns suggestion responses into
 * search items. CreateTemplate downloads the description through DoWebRequestXml and reads its
 * names, image, tags and Url elements into a Template, which the constructor then copies onto the
 * provider. GetTemplate does the same work behind a static per-URL cache, while Create calls
 * CreateTemplate directly. Suggestions come in through DoWebRequestJson and ParseJson. The XML
 * path and CreateTemplate log failures and return empty results instead of throwing;
 * DoWebRequestJson does not catch exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;
using LitJson;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
/// <summary>
/// Search provider based on OpenSearch and its suggest/typeahead extension.
/// </summary>
public class OpenSearchProvider : SearchProvider
{
	#region OpenSearch template initialization helper classes to avoid nested awaits

	/// <summary>
	/// Holds the loading Task rather than the finished Template, so callers that arrive while a
	/// download is running await the same task. Entries are never removed. Because CreateTemplate
	/// swallows errors, an empty template stays cached for that URL.
	/// </summary>
	private static Dictionary<string, Task<Template>> __templates = new Dictionary<string, Task<Template>>();

	/// <summary>
	/// The fields stay null when no description element is found. Tags that are missing inside a
	/// found description come back as empty strings.
	/// </summary>
	internal class Template
	{
		internal String ShortName;
		internal String Description;
		internal String ImageUrl;
		internal String Tags;
		internal List<SearchService> SearchServices = new List<SearchService>();
	}

	#endregion

	private readonly string _descriptionUrl;
	public string Description { get; private set; }
	public string Tags { get; private set; }

	public string ShortName
	{
		get;
		set;
	}

	public string DescriptionUrl
	{
		get { return _descriptionUrl; }
	}
	internal async static Task<OpenSearchProvider> Create(string url, Connection connection)
	{
		var template = await CreateTemplate(url, connection);
		return new OpenSearchProvider(connection, url, template);
	}

	internal OpenSearchProvider(Connection connection, string descriptionUrl, Template template)
	: base(connection)
	{
		_descriptionUrl = descriptionUrl;
		ShortName = template.ShortName;
		Description = template.Description;
		ImageUrl = template.ImageUrl;
		Tags = template.Tags;
		// Appends to the inherited Services list in the order CreateTemplate built: HTML services
		// first, then at most one type-ahead service.
		Services.AddRange(template.SearchServices);
	}

	internal Task<XmlDocument> DoWebRequestXml(string url, CancellationToken ct)
	{
		return DoWebRequestXml(url, Connection, ct);
	}

	/// <summary>
	/// Never returns null and never throws. Failures are logged and an empty XmlDocument with no
	/// root comes back, which CreateTemplate then treats as containing no description.
	/// </summary>
	internal static async Task<XmlDocument> DoWebRequestXml(string url, Connection connection, CancellationToken ct)
	{
		using (new Footprint(null, "url=", url))
		{
			XmlDocument result = new XmlDocument();
			try {
				string content;
				bool success;
				using (var data = await WebUtil.SendHttpRequestAsync(url, connection, "GET", false, null, false, 3000, true, false /*no CORS!*/, true, true, ct))
				{
					success = data.IsSuccessful;
					content = data.ContentString;
				}
				if (success && content.IsSet())
				{
					StringReader responseStream = new StringReader(content);
					XmlReaderSettings readerSettings = new XmlReaderSettings();
					// DTDs are ignored, no validation runs, and the null XmlResolver keeps Load
					// from fetching external resources.
					readerSettings.DtdProcessing = DtdProcessing.Ignore;
					readerSettings.ValidationType = ValidationType.None;

					using (XmlReader xmlReader = XmlReader.Create(responseStream, readerSettings))
					{
						result.XmlResolver = null;
						result.Load(xmlReader);
					}
				}
				else if ( ! ct.IsCancellationRequested )
				{
					// Logged only when the request was not cancelled, so cancellation produces no
					// warning.
					Log.Warn("No XML document available.");
				}
			}
			catch (Exception e)
			{
				Log.Warn("Failed to request url: ", url, "\r\n", e);
			}
			return result;
		}
	}

	/// <summary>
	/// Expects the shape [query, [titles], [descriptions], [urls]]. For example, ["sal", ["Sales",
	/// "Salary"], ["d1"], ["u1"]] yields Sales with d1 and u1. Salary gets no description, and its
	/// URL comes from the first ClassicCanvasSearchService in Services; without one, Salary is
	/// skipped. The query string itself is read and discarded.
	/// </summary>
	public List<SearchItem> ParseJson(string jsonText, CancellationToken ct)
	{
		JsonReader reader = new JsonReader(jsonText);
		var items = new List<SearchItem>();
		reader.Read();
		if (reader.Token != JsonToken.ArrayStart)
		{
			Log.Warn("Unexpected JSON token: " + reader.Token);
			return items;
		}
		reader.Read();
		if (reader.Token != JsonToken.String)
		{
			Log.Warn("Expected (string) query. Unexpected JSON token: " + reader.Token);
			return items;
		}
		List<string> titles = ReadStringArray(reader);
		// Missing description or URL arrays become empty lists, while a missing titles array
		// yields no items.
		List<string> descriptions = ReadStringArray(reader) ?? new List<string>();
		List<string> urls = ReadStringArray(reader) ?? new List<string>();
		if (titles != null)
		{
			for (int i = 0; i < titles.Count; i++)
			{
				// Cancellation stops the loop early but still returns the items built so far.
				if (ct.IsCancellationRequested)
				{
					break;
				}
				string title = titles[i];
				string url = null;
				if (i >= urls.Count)
				{
					Log.Warn("Creating full search URL. Missing URL for title: ", title);
					foreach (var searchService in Services)
					{
						if (searchService is ClassicCanvasSearchService)
						{
							Node node = ((ClassicCanvasSearchService)searchService).GetSearchNode(this, title);
							url = node.Url;
							Log.Warn("Creating full search URL. Missing URL for title: ", title);
							break;
						}
					}
				}
				else {
					url = urls[i];
				}
				string description = null;
				if (i < descriptions.Count)
				{
					description = descriptions[i];
				}
				if (url.IsSet())
				{
					items.Add(new SearchItem()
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
		return items;
	}

	/// <summary>
	/// Returns null unless the next token starts an array. Non-string elements are logged and
	/// skipped, and reading ends at the end of the array or of the input.
	/// </summary>
	private List<string> ReadStringArray(JsonReader reader)
	{
		List<string> result = new List<string>();
		reader.Read();
		if (reader.Token != JsonToken.ArrayStart) {
			Log.Warn("Expected ArrayStart. Unexpected JSON token: " + reader.Token);
			return null;
		}
		while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
		{
			if (reader.Token != JsonToken.String)
			{
				Log.Warn("Expected title string. Unexpected JSON token: " + reader.Token);
				continue;
			}
			if (reader.Token == JsonToken.ArrayStart)
			{
				Log.Warn("Unexpected nested array");
				return null;
			}
			result.Add((string)reader.Value);
		}
		return result;
	}

	/// <summary>
	/// A failed or empty response gives an empty list. There is no catch here, so exceptions from
	/// the request or from parsing reach the caller.
	/// </summary>
	internal async Task<List<SearchItem>> DoWebRequestJson(string url, CancellationToken ct)
	{
		using (new Footprint(null, "url=", url))
		{
			string content;
			bool success;

			using (var data = await WebUtil.SendHttpRequestAsync(url, Connection, "GET", false, null, false, 120000, true, false /* no CORS*/, true, true, ct))
			{
				success = data.IsSuccessful;
				content = data.ContentString;
			}
			if (success && content.IsSet())
			{
				return ParseJson(content, ct);
			}
			return new List<SearchItem>();
		}
	}

	internal static string GetDescendantTag(XmlNode node, XmlNamespaceManager manager, string tagName)
	{
		// Searches descendants at any depth and takes the first one in document order; if none
		// exists, the result is an empty string, never null.
		XmlNode nameNode = node.SelectSingleNode("descendant::ns:" + tagName, manager);
		if (nameNode == null)
		{
			return "";
		}
		return nameNode.InnerText;
	}

	internal static string GetAttributeValue(XmlNode node, string attributeName)
	{
		if (node.Attributes != null)
		{
			XmlAttribute attribute = node.Attributes[attributeName];
			if (attribute != null)
			{
				return attribute.Value;
			}
		}
		return "";
	}

	/// <summary>
	/// if a description of a search provider has been requested by another tab/frame/whatever,
	/// just return it from a list of known search provider
	/// </summary>
	/// <param name="descriptionUrl"></param>
	/// <returns></returns>
	internal async static Task<Template> GetTemplate(string descriptionUrl, Connection connection)
	{
		Task<Template> template;
		// The lock covers only the lookup and the insertion, and the await happens outside it. The
		// first caller's connection performs the download, and later callers with a different
		// connection receive the same template.
		lock (__templates)
		{
			if (!__templates.ContainsKey(descriptionUrl))
			{
				var loader = CreateTemplate(descriptionUrl, connection);
				__templates.Add(descriptionUrl, loader);
			}
			template = __templates[descriptionUrl];
		}
		return await template;
	}

	internal async static Task<Template> CreateTemplate(string descriptionUrl, Connection connection)
	{
		using (new Footprint(null, ", descriptionUrl=" + descriptionUrl))
		{
			Template template = new Template();
			try
			{
				XmlDocument doc = await DoWebRequestXml(descriptionUrl, connection, CancellationToken.None);
				XmlNamespaceManager manager = new XmlNamespaceManager(doc.NameTable);
				manager.AddNamespace("ns", "http://a9.com/-/spec/opensearch/1.1/");
				XmlNodeList nodeList = doc.SelectNodes("/ns:OpenSearchDescription", manager);
				// The first namespace URI is tried first; if nothing matches, the prefix is
				// rebound to the second URI and the query runs again.
				if (nodeList == null || nodeList.Count == 0)
				{
					manager.RemoveNamespace("ns", "http://a9.com/-/spec/opensearch/1.1/");
					manager.AddNamespace("ns", "http://www.opensearch.org/Specifications/OpenSearch/1.1");
					nodeList = doc.SelectNodes("/ns:OpenSearchDescription", manager);
				}
				if (nodeList != null)
				{
					foreach (XmlNode node in nodeList)
					{
						template.ShortName = GetDescendantTag(node, manager, "ShortName");
						template.Description = GetDescendantTag(node, manager, "Description");
						template.ImageUrl = GetDescendantTag(node, manager, "Image");
						template.Tags = GetDescendantTag(node, manager, "Tags");
						// Uses the child axis, so only Url elements directly under the description
						// are read.
						XmlNodeList searchServicesNodes = node.SelectNodes("ns:Url", manager);
						OpenSearchTypeAheadService typeAheadService = null;
						if (searchServicesNodes != null)
						{
							foreach (XmlNode searchService in searchServicesNodes)
							{
								string searchServiceType = GetAttributeValue(searchService, "type");
								string url = GetAttributeValue(searchService, "template");
								if (searchServiceType != null)
								{
									switch (searchServiceType)
									{
										// HTML templates become canvas search services that use
										// {searchTerms} as the placeholder.
										case "text/html":
											template.SearchServices.Add(
												new ClassicCanvasSearchService(url, "{searchTerms}",
													CanvasAppType.BrowserURL));
											continue;
										// An XML suggestion entry always replaces the current
										// type-ahead service, while a JSON entry is used only if
										// none is set yet. So JSON followed by XML yields XML, and
										// two JSON entries keep the first.
										case "application/x-suggestions+xml":
											typeAheadService =
												new OpenSearchTypeAheadService(url, searchServiceType);
											continue;
										case "application/x-suggestions+json":
											if (typeAheadService != null)
											{
												continue;
											}
											typeAheadService =
												new OpenSearchTypeAheadService(url, searchServiceType);
											continue;
									}
								}
								// Reached for any other type, including a missing one, which is
								// read as an empty string; the known cases continue past it.
								Log.Warn("Unknown/unsupported search type: ", searchServiceType, ", Url of search provider: " + url);
							}
						}
						if (typeAheadService != null)
						{
							template.SearchServices.Add(typeAheadService);
						}
						// Only the first description element is used.
						break;
					}
				}
			}
			catch (Exception e)
			{
				// Returns whatever was filled in before the failure.
				Log.Warn("Failed to resolve OpenSearch services\r\n", e);
			}
			return template;
		}
	}
}
}
