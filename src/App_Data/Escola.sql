-- Banco Escola: tabela de alunos e os primeiros alunos em dois cursos
CREATE TABLE Alunos (
    alunoid int IDENTITY(1,1) PRIMARY KEY,
    nome nvarchar(50) NOT NULL,
    email nvarchar(50) NOT NULL,
    sexo char(1) NOT NULL CHECK (sexo IN ('M', 'F')),
    cursoid int NOT NULL
);

INSERT INTO Alunos (nome, email, sexo, cursoid) VALUES
    ('Ana Souza', 'ana@escola.br', 'F', 1),
    ('Bruno Lima', 'bruno@escola.br', 'M', 1),
    ('Carla Dias', 'carla@escola.br', 'F', 2),
    ('Daniel Rocha', 'daniel@escola.br', 'M', 2),
    ('Elisa Melo', 'elisa@escola.br', 'F', 1);
