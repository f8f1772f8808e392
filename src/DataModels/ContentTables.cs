using SQLite;

namespace RENVIREL.DataModels;

// The tables filled from /v1/content (ContentRoot); where a model of the same shape already
// stands in Models, the table type joins it.

public class Content
{
    [PrimaryKey]
    public string Key { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
}

public class ContactActions
{
    [PrimaryKey]
    public string Key { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Detail { get; set; } = string.Empty;
}

public class Support
{
    [PrimaryKey]
    public string Key { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
}

public class Authors : Models.Author { }

public class Dictionaries : Models.Dictionary { }

public class GettingStarted
{
    public string Title { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
}

public class HintItems
{
    public string Key { get; set; } = string.Empty;
    public string HintSectionKey { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
    public string ButtonText { get; set; } = string.Empty;
}

public class MenuSections
{
    [PrimaryKey]
    public string Key { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
    /// <summary>Saved in its own table, with the section's key and value on each item.</summary>
    [Ignore]
    public List<MenuItems> MenuItems { get; set; } = new List<MenuItems>();
}

public class MenuItems
{
    public string Value { get; set; } = string.Empty;
    public string MenuSectionKey { get; set; } = string.Empty;
    public string MenuSectionValue { get; set; } = string.Empty;
    /// <summary>The menu row's group label and its text.</summary>
    [Ignore]
    public string GeneralMenuItem { get; set; } = string.Empty;
    [Ignore]
    public string MenuItemName => Value;
}

/// <summary>A resource type in the menu (not a table).</summary>
public class Resources
{
    public string ResourcesTitle { get; set; } = string.Empty;
}

public class Regions : Models.Country { }

public class Interests : Models.InterstItems { }

public class Topics : Models.InterstItems { }

public class Images
{
    public string Id { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
}

public class Roles
{
    public string Id { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
}

public class SocialMediaItems
{
    public string Id { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
}
