using Microsoft.EntityFrameworkCore.Migrations;

namespace BelleVex.SA.Migrations
{
    public partial class Initial : Migration
    {
    }
}
