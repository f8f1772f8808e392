/*
 * Groups the content payload, in which ContentRoot holds fourteen lists of content types.
 * HintSections is the only one of those types defined here, and it is stored in its own table.
 */
using System.Collections.Generic;
using Microsoft.Maui.Graphics;
using SQLite;

namespace RENVIREL.DataModels;

[Table("HintSections")]
public class HintSections
{
    /// <summary>
    /// Id has no PrimaryKey attribute, so the table does not prevent two sections with the same Id.
    /// </summary>
    public string Id { get; set; } = string.Empty;
    public string Key { get; set; } = string.Empty;
    /// <summary>
    /// Ignore keeps the nested items out of the HintSections table, so a section read back from
    /// that table has an empty HintItems list.
    /// </summary>
    [Ignore]
    public List<HintItems> HintItems { get; set; } = new List<HintItems>();
}

/// <summary>
/// Has no Table attribute. Each list starts empty, so unset lists are never null.
/// </summary>
public class ContentRoot
{
    public List<ContactActions> ContactActions { get; set; } = new List<ContactActions>();
    public List<Content> Content { get; set; } = new List<Content>();
    public List<Support> Support { get; set; } = new List<Support>();
    public List<Authors> Authors { get; set; } = new List<Authors>();
    public List<Dictionaries> Dictionaries { get; set; } = new List<Dictionaries>();
    public List<GettingStarted> GettingStarted { get; set; } = new List<GettingStarted>();
    public List<HintSections> HintSections { get; set; } = new List<HintSections>();
    public List<Images> Images { get; set; } = new List<Images>();
    public List<Interests> Interests { get; set; } = new List<Interests>();
    public List<MenuSections> MenuSections { get; set; } = new List<MenuSections>();
    public List<Regions> Regions { get; set; } = new List<Regions>();
    public List<Roles> Roles { get; set; } = new List<Roles>();
    public List<SocialMediaItems> SocialMediaItems { get; set; } = new List<SocialMediaItems>();
    public List<Topics> Topics { get; set; } = new List<Topics>();
}
