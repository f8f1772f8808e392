/*
 * Declares a public data model class with no members and no table mapping.
 */
using Microsoft.Maui.Graphics;
using SQLite;

namespace RENVIREL.DataModels
{
    public class CustomRoot
    {

    }
}
