/*
 * Models the product response. ProductRoot carries a success flag, validation fields and a list of
 * ProductList rows, each of which may hold WorkCircumstance entries. ProductList and
 * WorkCircumstance each map to their own table. The nested list is marked Ignore, so it is not
 * stored with its product, and each WorkCircumstance row carries its own DisplayReference field
 * instead.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace RENVIREL.DataModels;

[Table("ProductList")]
public class ProductList
{
	/// <summary>
	/// The display reference is the primary key, so each reference maps to at most one stored
	/// product.
	/// </summary>
	[PrimaryKey] 
	public string? displayReference { get; set; }
    /// <summary>
    /// The non-nullable dates default to DateTime.MinValue when they are not set.
    /// </summary>
    public DateTime effectiveDate { get; set; }
    public DateTime expiryDate { get; set; }
    public string? statusCode { get; set; }
    public string? statusDescription { get; set; }
    public DateTime termInception { get; set; }
    public string? policyNumber { get; set; }
    public string? sequentialPolicyNumber { get; set; }
    public string? productTypeCode { get; set; }
    public double totalOutstandingBalance { get; set; }
    public double totalSubscription { get; set; }
    public DateTime subscriptionTermInceptionDate { get; set; }
    public DateTime subscriptionRenewalDate { get; set; }
    /// <summary>
    /// Derived on every read and not set directly. A balance of 0 or -12.50 counts as active, while
    /// 0.01 outstanding does not.
    /// </summary>
    public bool IsActive => totalOutstandingBalance <= 0;
    [Ignore]
    public List<WorkCircumstance>? WorkCircumstances { get; set; }
}

public class ProductRoot 
{
    public string? ValidationCode { get; set; }
    public string? ValidationDescription { get; set; }
    public bool Successful { get; set; }
    public List<ProductList> ProductList { get; set; } = new List<ProductList>();
}

[Table("WorkCircumstance")]
public class WorkCircumstance
{
    public string? segmentCode { get; set; }
    public string? segmentDescription { get; set; }
    public string? subSegmentCode { get; set; }
    public string? subSegmentDescription { get; set; }
    public string? specialtyCode { get; set; }
    public string? specialtyDescription { get; set; }
    public DateTime? workStartDate { get; set; }
    public DateTime? workEndDate { get; set; }
    public string? workRegionCode { get; set; }
    public string? workRegionDescription { get; set; }
    public string? workSettingCode { get; set; }
    public string? workSettingDescription { get; set; }
    /// <summary>
    /// Hours, sessions and incomes are kept as strings, so no numeric parsing or validation happens
    /// here.
    /// </summary>
    public string? hoursPerWeek { get; set; }
    public string? sessionsPerWeek { get; set; }
    public string? workGrossIncome { get; set; }
    public string? workNetIncome { get; set; }
    public string? workRiskStatusCode { get; set; }
    public string? workRiskStatusDescription { get; set; }
    /// <summary>
    /// Defaults to 0 and currentPrimary defaults to false when the source omits them.
    /// </summary>
    public int primaryWorkSequence { get; set; }
    public bool currentPrimary { get; set; }
    public string? DisplayReference { get; set; }
}
