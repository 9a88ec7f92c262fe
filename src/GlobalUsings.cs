global using BelraNo.Dataview;
global using SqlSugar;
