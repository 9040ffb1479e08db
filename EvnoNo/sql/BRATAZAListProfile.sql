create table BRATAZAListProfile
(
    List nvarchar(100) not null,
    Name nvarchar(100) not null,
    XmlProfile ntext null,
    primary key (List, Name)
);
