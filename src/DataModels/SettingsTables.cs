namespace RENVIREL.DataModels;

// The user's own choices: sort and filter selections, and the My News interests and topics.

/// <summary>A saved sort or filter choice for one article type.</summary>
public class SortFilterItem : Models.SortFilter { }

/// <summary>A choice made in the open sort and filter popup, saved to SortFilterItem on Done.</summary>
public class TempSortFilterItems : Models.SortFilter { }

public class NewsInterests : Models.ManageSettings { }

public class NewsTopicsItems : Models.ManageSettings { }

public class ManageSettingsItems : Models.ManageSettings { }

public class ManageTopicsItems : Models.ManageSettings { }
